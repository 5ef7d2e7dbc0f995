/*
 * Table-driven checks of JobTypeUtil. For each listed job type, the name round-trips through
 * EnumToString and StringToEnum, and the translator name, source extension and output extension
 * match the table. InvalidType is rejected by both name conversions with ArgumentException but
 * gets empty strings from the extension lookups. StringToEnum matches names case-sensitively.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace RenbeTo.Tests
{
    public class JobTypeUtilTests
    {
        /// <summary>
        /// Each row holds the job type, translator name, source extension with its dot, and output
        /// extension without one; one export type is expected to have an empty translator name.
        /// </summary>
        public static IEnumerable<object[]> JobTypes = new[]
        {
            new object[] { JobType.ImportSurfaceFromGEOPAK, "Civil3D", ".tin", "dwg" },
            new object[] { JobType.ImportCOGOFromGEOPAK, "Civil3D", ".gpk", "dwg" },
            new object[] { JobType.GetAlignmentProfileInfoFromGEOPAK, "Civil3D", ".gpk", "dwg" },
            new object[] { JobType.ImportSurfaceFromInRoads, "Inroads", ".dtm", "dwg" },
            new object[] { JobType.ImportCOGOFromInRoads, "Inroads", ".alg", "dwg" },
            new object[] { JobType.ExportToGEOPAK, "GeoPak", ".dwg", "dgn" },
            new object[] { JobType.ExportToInRoads, "", ".dwg", "alg" },
        };

        [Theory]
        [MemberData(nameof(JobTypes))]
        public void EachJobTypeMapsToItsNameTranslatorAndFileTypes(JobType jobType, string translator, string source, string output)
        {
            Assert.Equal(jobType.ToString(), JobTypeUtil.EnumToString(jobType));
            Assert.Equal(jobType, JobTypeUtil.StringToEnum(jobType.ToString()));
            Assert.Equal(translator, JobTypeUtil.GetTranslatorType(jobType));
            Assert.Equal(source, JobTypeUtil.GetTranslatorSourceFileType(jobType));
            Assert.Equal(output, JobTypeUtil.GetTranslatorOutputFileType(jobType));
        }

        [Fact]
        public void InvalidTypeIsRefused()
        {
            Assert.Throws<ArgumentException>(() => JobTypeUtil.EnumToString(JobType.InvalidType));
            Assert.Throws<ArgumentException>(() => JobTypeUtil.StringToEnum("InvalidType"));
            // A valid name in the wrong case is refused, so matching is case-sensitive.
            Assert.Throws<ArgumentException>(() => JobTypeUtil.StringToEnum("exporttogeopak"));
            // Unlike the name conversions, the extension lookups give an empty string for
            // InvalidType instead of throwing.
            Assert.Equal("", JobTypeUtil.GetTranslatorOutputFileType(JobType.InvalidType));
            Assert.Equal("", JobTypeUtil.GetTranslatorSourceFileType(JobType.InvalidType));
        }
    }
}
