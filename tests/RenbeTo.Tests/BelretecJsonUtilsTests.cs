/*
 * Exercises BelretecJsonUtils' read and write helpers on job metadata. Missing or unparsable input
 * yields null, and a failed save yields false, rather than an exception. Metadata built by
 * ForgeIndexJson.CreateForgeIndexJson survives a save and reload with its nested settings intact,
 * and an absent TwoLegged key reads as true.
 */
using System;
using System.IO;
using RenbeTo.Models;
using Xunit;

namespace RenbeTo.Tests
{
    public class BelretecJsonUtilsTests
    {
        [Fact]
        public void AMissingOrBrokenFileGivesTheDefault()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var broken = Path.Combine(dir, "broken.json");
            // JSON cut off after a key, so the file exists and opens but parsing fails.
            File.WriteAllText(broken, "{ \"timeout\": ");

            Assert.Null(BelretecJsonUtils.GetObjFromJsonFile<JobMetadata>(Path.Combine(dir, "missing.json")));
            Assert.Null(BelretecJsonUtils.GetObjFromJsonFile<JobMetadata>(broken));
            Assert.Null(BelretecJsonUtils.GetObjFromString<JobMetadata>("not json"));
            // The folder "no" is never created, so the write fails and the helper must report
            // false.
            Assert.False(BelretecJsonUtils.SaveObjToJsonFile(new JobMetadata(), Path.Combine(dir, "no", "such.json")));
        }

        [Fact]
        public void AJobsMetadataReadsBackFromItsFile()
        {
            var settings = new SurfaceImporterSettings { IncludeBoudaries = true, IncludePoints = false };
            // The chain takes the DirectParams metadata out of the generated index; the path, with
            // its space, is not checked after reloading.
            var meta = ForgeIndexJson.CreateForgeIndexJson(JobType.ImportSurfaceFromInRoads, "/tmp/a b.zip",
                UnitType.Metric, "urn:x", null, settings).Metadata.Parameters.DirectParams;
            var file = Path.GetTempFileName();

            Assert.True(BelretecJsonUtils.SaveObjToJsonFile(meta, file));
            var read = BelretecJsonUtils.GetObjFromJsonFile<JobMetadata>(file);

            // Neither 1800 nor TwoLegged false comes from the arguments, so both must be set by
            // CreateForgeIndexJson and kept through the round trip.
            Assert.Equal(1800, read.Timeout);
            Assert.False(read.Parameters.TwoLegged);
            Assert.Equal("urn:x", read.Parameters.Input);
            Assert.Equal(CEDTVersions.curVersion, read.Parameters.Version);
            Assert.Equal(JobType.ImportSurfaceFromInRoads, read.Parameters.Settings.JobType);
            Assert.Equal(UnitType.Metric, read.Parameters.Settings.UnitType);
            Assert.True(read.Parameters.Settings.SurfaceImporterSettings.IncludeBoudaries);
            Assert.False(read.Parameters.Settings.SurfaceImporterSettings.IncludePoints);
            Assert.Null(read.Parameters.Settings.Stage1JobId);
        }

        [Fact]
        public void TwoLeggedIsTrueWhenTheKeyIsAbsent()
        {
            // Only "input" is present, so the true value comes from the type's default rather than
            // from the JSON.
            Assert.True(BelretecJsonUtils.GetObjFromString<JobParameters>("{\"input\":\"urn:x\"}").TwoLegged);
        }
    }
}
