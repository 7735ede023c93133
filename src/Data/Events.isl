// Sample SIM script of the extension application "Events": each check begun shows its number on the customer display.
event OpsBeginCheckEvent
    DisplayRearArea "Check ", @CkNum
endevent
