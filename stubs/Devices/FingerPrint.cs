// Stand-in for the fingerprint reader SDK and its device support: holds captured and enrolled templates in memory, compares them byte for byte, and writes what it does to the console.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DPUruNet
{
    public static class Constants
    {
        public static class Formats
        {
            public enum Fmd
            {
                ANSI,
                ISO,
            }
        }
    }

    /// <summary>Fingerprint minutiae data: a template in one of the formats.</summary>
    public class Fmd
    {
        public Fmd(byte[] bytes, Constants.Formats.Fmd format, string version)
        {
            Bytes = bytes;
            Format = format;
            Version = version;
        }

        public byte[] Bytes { get; private set; }

        public Constants.Formats.Fmd Format { get; private set; }

        public string Version { get; private set; }
    }

    /// <summary>Fingerprint image data as captured by the reader.</summary>
    public class Fid
    {
        public Fid(byte[] bytes)
        {
            Bytes = bytes;
        }

        public byte[] Bytes { get; private set; }
    }

    /// <summary>The result of a reader operation and the data it produced.</summary>
    public class DataResult<T>
    {
        public DataResult(T data)
        {
            Data = data;
        }

        public T Data { get; private set; }
    }
}

namespace ELMETOR.ElmetorFingerPrintDeviceSupport
{
    using DPUruNet;

    /// <summary>A fingerprint feature template.</summary>
    public class FingerCellFeature
    {
        public FingerCellFeature()
        {
        }

        /// <summary>A template sent as base64 text.</summary>
        public FingerCellFeature(string feature)
        {
            data = string.IsNullOrEmpty(feature) ? new byte[0] : Convert.FromBase64String(feature);
        }

        public byte[] data;
    }

    /// <summary>The scans of one finger, by slot, to be generalized into one template.</summary>
    public class FingerCellFeatureSet
    {
        private readonly List<FingerCellFeature> m_Features = new List<FingerCellFeature>();

        public FingerCellFeature this[int index]
        {
            get { return index < m_Features.Count ? m_Features[index] : null; }
            set
            {
                while (m_Features.Count <= index)
                {
                    m_Features.Add(null);
                }
                m_Features[index] = value;
            }
        }

        internal IEnumerable<FingerCellFeature> Features
        {
            get { return m_Features.Where(f => f != null && f.data != null); }
        }
    }

    /// <summary>
    /// The fingerprint reader of this workstation. Captures are put in ResultConversionRawImageToFmd;
    /// enrollment gathers four scans in PreenrollmentFmds and makes one template of them.
    /// Templates match when their bytes are equal.
    /// </summary>
    public class ElmetorFingerPrintDeviceSupport
    {
        private static readonly ElmetorFingerPrintDeviceSupport s_Instance = new ElmetorFingerPrintDeviceSupport();

        private ElmetorFingerPrintDeviceSupport()
        {
            EnrolledFmdList = new List<Fmd>();
            PreenrollmentFmds = new List<Fmd>();
        }

        public static ElmetorFingerPrintDeviceSupport Instance
        {
            get { return s_Instance; }
        }

        /// <summary>True while a reader is attached; none is attached to this workstation until one is set.</summary>
        public bool bFingerPrintConnected { get; set; }

        public DataResult<Fid> CapturedDataFid { get; set; }

        public DataResult<Fmd> ResultConversionRawImageToFmd { get; set; }

        public List<Fmd> PreenrollmentFmds { get; private set; }

        public DataResult<Fmd> EnrolledFmd { get; set; }

        public List<Fmd> EnrolledFmdList { get; private set; }

        public FingerCellFeature NeurotechFPExtractedData { get; set; }

        /// <summary>True when the captured template equals one in the list.</summary>
        public bool CheckFPDuplication(DataResult<Fmd> captured, List<Fmd> templates)
        {
            if (captured == null || captured.Data == null || captured.Data.Bytes == null || templates == null)
            {
                return false;
            }
            bool found = templates.Any(t => t != null && t.Bytes != null && t.Bytes.SequenceEqual(captured.Data.Bytes));
            Console.WriteLine("[fingerprint] duplicate check against {0} template(s): {1}", templates.Count, found ? "match" : "no match");
            return found;
        }

        /// <summary>
        /// Makes the enrolled template from the four pending scans: the scan that occurs most
        /// often. Adds it to EnrolledFmdList; false when fewer than four scans are pending.
        /// </summary>
        public bool GenerateUrUTemplate()
        {
            List<Fmd> scans = PreenrollmentFmds.Where(f => f != null && f.Bytes != null).ToList();
            if (scans.Count < 4)
            {
                Console.WriteLine("[fingerprint] template needs 4 scans, {0} held", scans.Count);
                return false;
            }
            Fmd template = scans
                .GroupBy(f => Convert.ToBase64String(f.Bytes))
                .OrderByDescending(g => g.Count())
                .First()
                .First();
            Fmd enrolled = new Fmd(template.Bytes, Constants.Formats.Fmd.ISO, "1.0.0");
            EnrolledFmd = new DataResult<Fmd>(enrolled);
            EnrolledFmdList.Add(enrolled);
            NeurotechFPExtractedData = new FingerCellFeature { data = enrolled.Bytes };
            Console.WriteLine("[fingerprint] template made from {0} scans ({1} bytes)", scans.Count, enrolled.Bytes.Length);
            return true;
        }

        /// <summary>0 when the two templates match, 1 when they differ.</summary>
        public int VerifyFeatures(FingerCellFeature feature, FingerCellFeature template)
        {
            if (feature == null || template == null || feature.data == null || template.data == null)
            {
                return 1;
            }
            return feature.data.SequenceEqual(template.data) ? 0 : 1;
        }

        /// <summary>
        /// Makes one template from the scans of a set: the scan that occurs most often.
        /// 0 when all scans agree, 1 when most do, 2 when they differ; -1 with no scans.
        /// </summary>
        public int GeneralizeFeatures(FingerCellFeatureSet featureSet, ref FingerCellFeature result)
        {
            List<FingerCellFeature> features = featureSet == null ? new List<FingerCellFeature>() : featureSet.Features.ToList();
            if (features.Count == 0)
            {
                Console.WriteLine("[fingerprint] nothing to generalize");
                return -1;
            }
            var groups = features.GroupBy(f => Convert.ToBase64String(f.data)).OrderByDescending(g => g.Count()).ToList();
            result = new FingerCellFeature { data = groups[0].First().data };
            int status = groups.Count == 1 ? 0 : (groups[0].Count() * 2 > features.Count ? 1 : 2);
            Console.WriteLine("[fingerprint] generalized {0} scan(s), status {1}", features.Count, status);
            return status;
        }
    }
}
