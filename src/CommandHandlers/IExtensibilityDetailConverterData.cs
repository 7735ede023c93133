/*
 * Describes what a converter needs to turn an extensibility data object into a detail: its XML and
 * text forms, its type name and preamble, and its encryption inputs. It also has a slot that takes
 * its error text from a detail utility.
 */
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.Ops.CommandHandlers
{
    interface IExtensibilityDetailConverterData
    {
        string DataObjectAsXml { get; }
        string ExtensibilityName { get; }
        string DataObjectToString { get; }
        string AssemblyQualifiedName { get; }
        string Preamble { get; }

        bool IsDataEncryptionEnabled { get; }
        long WorkstationKeyID { get; }
        byte[] SessionKey { get; }
        DataEncryptorDelegate DataEncryptorDelegate { get; }
        string DbExtensibilityDataDetailUtilityError { get; }

        void SetDbExtensibilityDataDetailUtilityError(DbExtensibilityDetailUtility dbExtensibilityDataDetailUtility);
    }
}
