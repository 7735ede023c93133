/*
 * Finds where the fields of magnetic card track data lie by scanning the raw bytes for the track
 * sentinel characters. ParseTrack1 records the start and length of the account, name and remaining
 * data fields, and ParseTrack2 those of the account and remaining data. A caller reads the public
 * offset fields afterwards and should rely on them only when t1Valid or t2Valid is true. No bytes
 * are copied: each field is an offset into the array passed in.
 */
using Elmetor.PosCore.Extensibility.SIM;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.Extensibility;

namespace Elmetor.Ops.SIM.Input
{
    public class TrackDataOffsets
    {
        public TrackDataOffsets()
        {
            this.Reset();
        }

        /// <summary>
        /// Zeroes the track 2 offsets and clears t2Valid; the constructor calls it, so a new
        /// instance starts in that state.
        /// </summary>
        public void Reset()
        {
            this.t2AcctStart = 0;
            this.t2AcctLength = 0;
            this.t2OtherStart = 0;
            this.t2OtherLength = 0;
            this.t2Valid = false;
        }
        
        /// <summary>
        /// Scans three fields. Each '%' or 'B' seen before the first '^' moves the account start
        /// just past it if another byte follows, and the account ends at that first '^'. The name
        /// ends at the next '^', and the rest runs up to '?' or the end of data. Example:
        /// '%B1234^AB^99?' gives account start 2 length 4, name start 7 length 2, and other start
        /// 10 length 2. Reaching '?' before both separators returns early and leaves t1Valid
        /// unchanged.
        /// </summary>
        public void ParseTrack1(SafeByteArray trackData)
        {
            int headerIndex = 0;
            int dataLength = trackData.Length;
            if (dataLength > 0)
            {
                t1AcctStart = headerIndex;
                char t1Sentinal = (char)trackData[headerIndex];
                while (true)
                {
                    t1Sentinal = (char)trackData[headerIndex];
                    if (t1Sentinal == TrackDataOffsets.TRACK1_FORMAT_SENTINEL || t1Sentinal == TrackDataOffsets.TRACK1_START_SENTINEL)
                    {
                        if (headerIndex + 1 < dataLength)
                        {
                            t1AcctStart = headerIndex + 1;
                        }
                    }
                    if (headerIndex >= dataLength || t1Sentinal == TrackDataOffsets.TRACK1_END_SENTINEL)
                    {
                        return;
                    }
                    else if (t1Sentinal == TrackDataOffsets.TRACK1_FIELD_SEP)
                    {
                        t1AcctLength = headerIndex - t1AcctStart;
                    }
                    else
                    {
                        headerIndex++;
                        continue;
                    }
                    break;
                }
                headerIndex++;
                t1NameStart = headerIndex;
                while (true)
                {
                    t1Sentinal = (char)trackData[headerIndex];
                    if (headerIndex >= dataLength || t1Sentinal == TrackDataOffsets.TRACK1_END_SENTINEL)
                    {
                        return;
                    }
                    if (t1Sentinal == TrackDataOffsets.TRACK1_FIELD_SEP)
                    {
                        t1NameLength = headerIndex - t1NameStart;
                        break;
                    }
                    headerIndex++;
                }
                headerIndex++;
                t1OtherStart = headerIndex;
                while (true)
                {
                    t1Sentinal = (char)trackData[headerIndex];
                    if (headerIndex >= dataLength || t1Sentinal == TrackDataOffsets.TRACK1_END_SENTINEL)
                    {
                        t1OtherLength = headerIndex - t1OtherStart;
                        // Only reaching the end of the third field marks track 1 as parsed.
                        t1Valid = true;
                        break;
                    }
                    headerIndex++;
                }
            }
        }

        /// <summary>
        /// Example: ';1234=5678?' gives account start 1 length 4 and other start 6 length 4, then
        /// sets t2Valid. A ';' moves the account start past it only when another byte follows, and
        /// '?' before '=' returns with t2Valid unchanged.
        /// </summary>
        public void ParseTrack2(SafeByteArray trackData)
        {
            int headerIndex = 0;
            int dataLength = trackData.Length;
            if (dataLength > 0)
            {
                t2AcctStart = headerIndex;
                char t2Sentinal = (char)trackData[headerIndex];
                while (true)
                {
                    t2Sentinal = (char)trackData[headerIndex];
                    if (t2Sentinal == TrackDataOffsets.TRACK2_START_SENTINEL && headerIndex + 1 < dataLength)
                    {
                        t2AcctStart = headerIndex + 1;
                    }

                    if (headerIndex >= dataLength || t2Sentinal == TrackDataOffsets.TRACK2_END_SENTINEL)
                    {
                        return;
                    }
                    if (t2Sentinal == TrackDataOffsets.TRACK2_FIELD_SEP)
                    {
                        t2AcctLength = headerIndex - t2AcctStart;
                        break;
                    }
                    headerIndex++;
                }
                headerIndex++;
                t2OtherStart = headerIndex;
                while (true)
                {
                    t2Sentinal = (char)trackData[headerIndex];
                    if (headerIndex >= dataLength || t2Sentinal == TrackDataOffsets.TRACK2_END_SENTINEL)
                    {
                        t2OtherLength = headerIndex - t2OtherStart;
                        t2Valid = true;
                        break;
                    }
                    headerIndex++;
                }
            }
        }

        /// <summary>
        /// Track 1 and track 2 share '?' as their end sentinel, so both parsers stop on the same
        /// character.
        /// </summary>
        public const char TRACK1_FORMAT_SENTINEL = 'B';
        public const char TRACK1_START_SENTINEL = '%';
        public const char TRACK1_FIELD_SEP = '^';
        public const char TRACK1_END_SENTINEL = '?';
        public const char TRACK2_START_SENTINEL = ';';
        public const char TRACK2_FIELD_SEP = '=';
        public const char TRACK2_END_SENTINEL = '?';
        /// <summary>
        /// Offsets and lengths count bytes from the start of the array given to the parse methods,
        /// and each Valid flag says whether its parser reached the final field.
        /// </summary>
        public int t1AcctStart;
        public int t1AcctLength;
        public int t1NameStart;
        public int t1NameLength;
        public int t1OtherStart;
        public int t1OtherLength;
        public bool t1Valid;
        public int t2AcctStart;
        public int t2AcctLength;
        public int t2OtherStart;
        public int t2OtherLength;
        public bool t2Valid;
    }

}
