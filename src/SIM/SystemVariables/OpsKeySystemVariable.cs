/*
 * Turns named navigation and editing keys into SimKey values with a device class and key number,
 * then into engine values through EC.assign_keys_to_value. Each concrete class such as Key_Cancel
 * is a read-only system variable returning one of these keys.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    abstract class OpsKeySystemVariable : OpsSystemVariable
    {
        /// <summary>
        /// Key_Clear and Key_Enter map to keyboard keys, and every other value maps to a display
        /// button.
        /// </summary>
        internal enum KeyType
        {
            Key_Cancel,
            Key_Clear,
            Key_Enter,
            Key_Exit,
            Key_Home,
            Key_End,
            Key_Right_Arrow,
            Key_Left_Arrow,
            Key_Up_Arrow,
            Key_Down_Arrow,
            Key_Page_Up,
            Key_Page_Down
        }
        
        /// <summary>
        /// A value outside the listed cases leaves the key with its default type and number.
        /// </summary>
        internal value_type GetSimKey(KeyType keyType)
        {
            SimKey key = new SimKey();
            switch (keyType)
            {
                case KeyType.Key_Cancel:
                    key.KeyType = (int)DeviceClass.DISPLAY_BUTTON;
                    key.KeyNumber = 20;
                    break;
                case KeyType.Key_Clear:
                    key.KeyType = (int)DeviceClass.KEYBOARD;
                    key.KeyNumber = 13; // KEY_CLEAR_CHAR = 13, //clear
                    break;
                case KeyType.Key_Enter:
                    key.KeyType = (int)DeviceClass.KEYBOARD;
                    key.KeyNumber = 12;// KEY_CR = 12, //<-/cr
                    break;
                case KeyType.Key_Exit:
                    key.KeyType = (int)DeviceClass.DISPLAY_BUTTON;
                    key.KeyNumber = 30;// Key::STAction ::SIGN_OFF_OR_EXIT_ACTION = 30, //exit
                    break;
                case KeyType.Key_Home:
                    key.KeyType = (int)DeviceClass.DISPLAY_BUTTON;
                    key.KeyNumber = 27;// Key::STAction ::FIRST_SELECTION_ACTION = 27, //home
                    break;
                case KeyType.Key_End:
                    key.KeyType = (int)DeviceClass.DISPLAY_BUTTON;
                    key.KeyNumber = 21; // Key::STAction ::LAST_SELECTION_ACTION = 21; // , //end
                    break;
                case KeyType.Key_Right_Arrow:
                    key.KeyType = (int)DeviceClass.DISPLAY_BUTTON;
                    key.KeyNumber = 26; //Key::STAction ::NEXT_CHECK_ACTION = 26, //Right-arrow
                    break;
                case KeyType.Key_Left_Arrow:
                    key.KeyType = (int)DeviceClass.DISPLAY_BUTTON;
                    key.KeyNumber = 24;// Key::STAction ::PREVIOUS_CHECK_ACTION = 24, // , //Left-arrow
                    break;
                case KeyType.Key_Up_Arrow:
                    key.KeyType = (int)DeviceClass.DISPLAY_BUTTON;
                    key.KeyNumber = 28; // Key::STAction ::PREVIOUS_SELECTION_ACTION = 28, //up arrow
                    break;
                case KeyType.Key_Down_Arrow:
                    key.KeyType = (int)DeviceClass.DISPLAY_BUTTON;
                    key.KeyNumber = 22; // Key::STAction ::NEXT_SELECTION_ACTION = 22, // , //Down arrow
                    break;
                case KeyType.Key_Page_Up:
                    key.KeyType = (int)DeviceClass.DISPLAY_BUTTON;
                    key.KeyNumber = 29; //Key::STAction ::PREVIOUS_SELECTIONS_ACTION = 29, //Page Up
                    break;
                case KeyType.Key_Page_Down:
                    key.KeyType = (int)DeviceClass.DISPLAY_BUTTON;
                    key.KeyNumber = 23; // Key::STAction ::NEXT_SELECTIONS_ACTION = 23, //Page Down
                    break;
            }
            return EC.assign_keys_to_value(key);
        }
    }

    /// <summary>
    /// The script reads this as a single value with no index, and it has no setter.
    /// </summary>
    class Key_Cancel : OpsKeySystemVariable
    {
        internal override value_type Value
        {
            get
            {
                return GetSimKey(OpsKeySystemVariable.KeyType.Key_Cancel);
            }
        }
    }
}
