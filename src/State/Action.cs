/*
 * Builds the inherited translatable string of an action from a fixed message, a stored string
 * entry, or a message enum with optional format arguments.
 */
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops.State
{
    class Action : LastAction
    {
        public Action(string message)
        {
            m_TranslatableString = new FixedString(message);
        }

        public Action(TranslatedText tt, DbStringEntry message)
        {
            m_TranslatableString = (ITranslatableString)message;
        }

        public Action(TranslatedText tt, System.Enum message)
        {
            m_TranslatableString = new TransTextString(message, tt);
        }

        /// <summary>
        /// A single argument is wrapped in an object array so every formatted overload hands
        /// TranslatableFormatter the same shape.
        /// </summary>
        public Action(TranslatedText tt, System.Enum message, int arg1)
        {
            object[] args = new object[] { arg1 };
            m_TranslatableString = new TranslatableFormatter(message, tt, args);
        }

        public Action(TranslatedText tt, System.Enum message, ITranslatableString arg1)
        {
            object[] args = new object[] { arg1 };
            m_TranslatableString = new TranslatableFormatter(message, tt, args);
        }

        public Action(TranslatedText tt, System.Enum message, string arg1)
        {
            // A plain string is wrapped in FixedString so it travels as a translatable argument
            // like the others.
            object[] args = new object[] { new FixedString(arg1) };
            m_TranslatableString = new TranslatableFormatter(message, tt, args);
        }

        /// <summary>
        /// Used for zero or several arguments. A single int, string or translatable argument binds
        /// to the more specific overloads above, and this array is passed through as given.
        /// </summary>
        public Action(TranslatedText tt, System.Enum message, params object[] args)
        {
            m_TranslatableString = new TranslatableFormatter(message, tt, args);
        }
    }
}
