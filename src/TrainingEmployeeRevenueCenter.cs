/*
 * Describes one revenue centre choice by ID, with either a data store to look up its name or
 * translated text for the -1 "all revenue centres" entry. RevenueCenterName resolves the name on
 * first read, caches the translatable string and renders it in m_langId. Equality and hashing use
 * only the ID.
 */
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops
{
    public class TrainingEmployeeRevenueCenter
    {
        internal DataStoreClient m_ds;
        internal ITranslatableString m_rvcName;
        internal int m_rvcId;
        internal TranslatedText m_translatedText;
        /// <summary>
        /// Default language for entries made with the parameterless constructor, which has ID 0 and
        /// no name source, so its name is empty.
        /// </summary>
        internal int m_langId = 1;

        internal TrainingEmployeeRevenueCenter()
        {
        }

        internal TrainingEmployeeRevenueCenter(TranslatedText tt, int langId, int rvcId)
        {
            m_rvcId = rvcId;
            m_langId = langId;
            m_translatedText = tt;
        }

        internal TrainingEmployeeRevenueCenter(DataStoreClient ds, int rvcId, int langId)
        {
            m_ds = ds;
            m_rvcId = rvcId;
            m_langId = langId;
        }

        public int RevenueCenterID
        {
            get
            {
                return m_rvcId;
            }
        }

        /// <summary>
        /// A positive ID scans all VHierarchy records and takes the first with a matching RevCtrID;
        /// when no name is found, m_rvcName stays null, so the next read searches again.
        /// </summary>
        public string RevenueCenterName
        {
            get
            {
                if (m_rvcName == null)
                {
                    if (RevenueCenterID == -1 && m_translatedText != null)
                    {
                        m_rvcName = new TransTextString(OpsText.ESelectEmployeeIds.emplSel_AllRevenueCtrs, m_translatedText);
                    }
                    else if (RevenueCenterID > 0 && m_ds != null)
                    {
                        foreach (Elmetor.PosCore.DataStore.DbRecords.DbVHierarchy vhier in m_ds.ReadAllVHierarchy())
                        {
                            if (vhier.RevCtrID == RevenueCenterID)
                            {
                                m_rvcName = vhier.Name;
                                break;
                            }
                        }
                    }
                }
                if (m_rvcName != null)
                {
                    return m_rvcName.GetString(m_langId);
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Two -1 entries built from different texts are equal, since only RevenueCenterID is
        /// compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            return null != obj && obj is TrainingEmployeeRevenueCenter && RevenueCenterID == (obj as TrainingEmployeeRevenueCenter).RevenueCenterID;
        }

        public override int GetHashCode()
        {
            return RevenueCenterID.GetHashCode();
        }

        public override string ToString()
        {
            return this.RevenueCenterName;
        }
    }
}
