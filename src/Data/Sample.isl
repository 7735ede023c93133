// Sample SIM script of the extension application "Sample": inquire 1 shows the check number and the check employee.
event inq : 1
    var msg : a60
    msg = "Check " + @CkNum + " employee " + @TrEmp
    InfoMessage msg
endevent

// Inquire 2 asks for a menu item number in a window, shows the amount due on the check, and orders the item by a keyboard macro.
event inq : 2
    var item : n5
    Window 1, 30, "Order"
    DisplayInput 1, 2, item, "Menu item"
    WindowInput
    WindowClose
    InfoMessage "Due ", @TtlDue
    LoadKybdMacro key(1, item)
endevent

// Inquire 3 shows the seats in the check's seat filter, bit n set for seat n.
event inq : 3
    InfoMessage "Seats ", @Filter_Mask
endevent
