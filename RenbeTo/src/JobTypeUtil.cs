/*
 * Maps JobType values to and from their names and to the translator and file extensions each job
 * uses. StringToEnum and EnumToString are inverses over the seven real job types and throw
 * ArgumentException for anything else, while the three lookup methods return an empty string for
 * values they don't list. For example ImportCOGOFromGEOPAK converts to the string
 * "ImportCOGOFromGEOPAK", reads ".gpk" and writes "dwg".
 */
using System;

namespace RenbeTo
{
    public class JobTypeUtil
    {
        /// <summary>
        /// The comparison is ordinal and case-sensitive, so a lowercase spelling of a valid name
        /// throws.
        /// </summary>
        public static JobType StringToEnum(string sJobtype)
        {
            if (sJobtype == "ImportSurfaceFromGEOPAK")
                return JobType.ImportSurfaceFromGEOPAK;
            if (sJobtype == "ImportCOGOFromGEOPAK")
                return JobType.ImportCOGOFromGEOPAK;
            if (sJobtype == "ImportSurfaceFromInRoads")
                return JobType.ImportSurfaceFromInRoads;
            if (sJobtype == "ImportCOGOFromInRoads")
                return JobType.ImportCOGOFromInRoads;
            if (sJobtype == "ExportToGEOPAK")
                return JobType.ExportToGEOPAK;
            if (sJobtype == "ExportToInRoads")
                return JobType.ExportToInRoads;
            if (sJobtype == "GetAlignmentProfileInfoFromGEOPAK")
                return JobType.GetAlignmentProfileInfoFromGEOPAK;

            // Reached for null, empty text, "InvalidType" and any unknown name.
            throw new ArgumentException();
        }

        public static string EnumToString(JobType jobtype)
        {
            switch (jobtype)
            {
                case JobType.ImportSurfaceFromGEOPAK:
                    return "ImportSurfaceFromGEOPAK";
                case JobType.ImportCOGOFromGEOPAK:
                    return "ImportCOGOFromGEOPAK";
                case JobType.ImportSurfaceFromInRoads:
                    return "ImportSurfaceFromInRoads";
                case JobType.ImportCOGOFromInRoads:
                    return "ImportCOGOFromInRoads";
                case JobType.ExportToGEOPAK:
                    return "ExportToGEOPAK";
                case JobType.ExportToInRoads:
                    return "ExportToInRoads";
                case JobType.GetAlignmentProfileInfoFromGEOPAK:
                    return "GetAlignmentProfileInfoFromGEOPAK";
            }

            // Reached for InvalidType and for any number cast to JobType outside 1 to 7.
            throw new ArgumentException();
        }

        /// <summary>
        /// Job types without a case here, such as InvalidType, fall through to the empty string.
        /// </summary>
        public static string GetTranslatorType(JobType jobType)
        {
            switch (jobType)
            {
                case JobType.ImportSurfaceFromGEOPAK:
                case JobType.ImportCOGOFromGEOPAK:
                case JobType.GetAlignmentProfileInfoFromGEOPAK:
                    return "Civil3D";
                case JobType.ImportSurfaceFromInRoads:
                case JobType.ImportCOGOFromInRoads:
                    return "Inroads";
                case JobType.ExportToGEOPAK:
                    return "GeoPak";
            }
            return "";
        }

        /// <summary>
        /// Output types carry no leading dot, unlike the source extensions below; ExportToInRoads
        /// writes "alg" from a ".dwg" source, the reverse of ImportCOGOFromInRoads.
        /// </summary>
        public static string GetTranslatorOutputFileType(JobType jobType)
        {
            switch (jobType)
            {
                case JobType.ImportSurfaceFromGEOPAK:
                case JobType.ImportCOGOFromGEOPAK:
                case JobType.ImportSurfaceFromInRoads:
                case JobType.ImportCOGOFromInRoads:
                case JobType.GetAlignmentProfileInfoFromGEOPAK:
                    return "dwg";
                case JobType.ExportToGEOPAK:
                    return "dgn";
                case JobType.ExportToInRoads:
                    return "alg";
            }
            return "";
        }

        /// <summary>
        /// Extensions include the leading dot, in the same form Path.GetExtension returns; both
        /// export job types read ".dwg".
        /// </summary>
        public static string GetTranslatorSourceFileType(JobType jobType)
        {
            switch (jobType)
            {
                case JobType.ImportSurfaceFromGEOPAK:
                    return ".tin";
                case JobType.ImportCOGOFromGEOPAK:
                case JobType.GetAlignmentProfileInfoFromGEOPAK:
                    return ".gpk";
                case JobType.ImportSurfaceFromInRoads:
                    return ".dtm";
                case JobType.ImportCOGOFromInRoads:
                    return ".alg";
                case JobType.ExportToGEOPAK:
                case JobType.ExportToInRoads:
                    return ".dwg";
            }
            return "";
        }

    }
}
