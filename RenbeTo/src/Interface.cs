/*
 * Enumerations used by job settings and job tracking; JobState has no explicit numbers, so its
 * values run from Idle as 0 to TimedOut as 7.
 */
namespace RenbeTo
{
    public enum JobType
    {
        /// <summary>
        /// JobTypeUtil has no string for this value, and its EnumToString throws for it.
        /// </summary>
        InvalidType = 0,

        ImportSurfaceFromGEOPAK = 1,

        ImportCOGOFromGEOPAK = 2,

        ImportSurfaceFromInRoads = 3,

        ImportCOGOFromInRoads = 4,

        ExportToGEOPAK = 5,

        ExportToInRoads = 6,

        GetAlignmentProfileInfoFromGEOPAK = 7,
    }

    public enum UnitType
    {
        None = 0,
        Metric = 1,
        Imperial = 2,
    }

    public enum BreaklineType
    {
        FeatureLine = 0,
        PolyLine = 1,
    }

    public enum JobState
    {
        Idle,
        Queued,
        Delivered,
        Busy,
        Cancelled,
        Complete,
        Aborted,
        TimedOut
    }
}
