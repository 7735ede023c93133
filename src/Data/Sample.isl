// Sample SIM script of the extension application "Sample": inquire 1 shows the check number and the check employee.
event inq : 1
    var msg : a60
    msg = "Check " + @CkNum + " employee " + @TrEmp
    InfoMessage msg
endevent
