using RenbeTo;
using System;
using System.Globalization;
using System.IO;

namespace ForgeManager
{
    /// <summary>
    /// The object name that a job's zip is uploaded under, and the reading of it back from the
    /// object id ("urn:adsk.objects:os.object:bucket/objectName").
    /// </summary>
    public class BelretecJobUtility
    {
        const string TimeFormat = "yyyyMMddHHmmssfff";

        /// <summary>
        /// Job type number, upload time (UTC) and source file name: "1_20261213094501123_survey.zip".
        /// </summary>
        public static string GetObjectName(JobType jobType, DateTime uploadTime, string sourceFilePath)
        {
            return string.Format("{0}_{1}_{2}.zip", (int)jobType, uploadTime.ToUniversalTime().ToString(TimeFormat, CultureInfo.InvariantCulture), Path.GetFileNameWithoutExtension(sourceFilePath));
        }

        public static JobType GetJobTypeFromUrn(string urn)
        {
            int jobType;
            int.TryParse(GetObjectNamePart(urn, 0), out jobType);
            return (JobType)jobType;
        }

        /// <summary>
        /// The source file's name with ".zip" in place of its extension, as it was uploaded.
        /// </summary>
        public static string GetFileNameFromUrn(string urn)
        {
            return GetObjectNamePart(urn, 2);
        }

        /// <summary>
        /// The upload time in local time, or DateTime.MinValue when the name has none.
        /// </summary>
        public static DateTime GetUploadTimeFromUrn(string urn)
        {
            DateTime uploadTime;
            if (!DateTime.TryParseExact(GetObjectNamePart(urn, 1), TimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out uploadTime))
            {
                return DateTime.MinValue;
            }

            return uploadTime.ToLocalTime();
        }

        static string GetObjectNamePart(string urn, int index)
        {
            string[] parts = urn.Substring(urn.LastIndexOf('/') + 1).Split(new[] { '_' }, 3);
            return index < parts.Length ? parts[index] : string.Empty;
        }
    }
}
