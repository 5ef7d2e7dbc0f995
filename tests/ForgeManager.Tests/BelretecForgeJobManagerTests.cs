/*
 * Runs the job manager singleton against the fixture's service: upload, job creation, state
 * polling, download and delete. It also covers the extra folders kept when a local server is set,
 * and the per-user job list file. Submit names the object with BelretecJobUtility, zips or copies
 * the source under that name, uploads it and creates the job from metadata built by
 * ForgeIndexJson, returning the urn that later steps key on. Private fields changed by reflection
 * are restored in finally so other tests see the manager as before.
 */
using Autodesk.Forge.Client;
using RenbeTo;
using RenbeTo.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace ForgeManager.Tests
{
    [Collection("service")]
    public class BelretecForgeJobManagerTests
    {
        readonly ServiceFixture service;
        /// <summary>
        /// This singleton is shared by every test in the collection, so any state changed here is
        /// seen by the others.
        /// </summary>
        readonly BelretecForgeJobManager manager = BelretecForgeJobManager.Instance;

        public BelretecForgeJobManagerTests(ServiceFixture service)
        {
            this.service = service;
        }

        List<ForgeJob> MyJobs()
        {
            return (List<ForgeJob>)manager.GetMyJobs(DateTime.Now.AddDays(-1));
        }

        ForgeJob WaitWhileRunning(string urn)
        {
            // Any state after Busy counts as finished. WaitFor's result is ignored, so a job still
            // running is returned as it stands and the caller's state check fails.
            ServiceFixture.WaitFor(() => MyJobs().Find(j => j.Id == urn).State > JobState.Busy);
            return MyJobs().Find(j => j.Id == urn);
        }

        string Submit(JobType jobType, string sourceName, byte[] content, bool zipped)
        {
            string source = Path.Combine(service.Root, sourceName);
            File.WriteAllBytes(source, content);
            // The upload's file name comes from GetObjectName for this job type and time.
            string upload = Path.Combine(service.Root, BelretecJobUtility.GetObjectName(jobType, DateTime.Now, source));
            // With zipped false the raw bytes are uploaded, which the aborted-job test relies on.
            if (zipped)
            {
                Zip.CompressFile(source, upload);
            }
            else
            {
                File.Copy(source, upload);
            }

            string urn = manager.UploadFile(upload);
            // Only the index's direct parameters are passed, and every job here uses metric units.
            JobMetadata meta = ForgeIndexJson.CreateForgeIndexJson(jobType, upload, UnitType.Metric, urn).Metadata.Parameters.DirectParams;
            Assert.True(manager.CreateJob(urn, meta, upload));
            return urn;
        }

        [Fact]
        public void JobGoesFromUploadToDownloadAndDelete()
        {
            DateTime before = DateTime.Now.AddSeconds(-1);
            byte[] content = { 1, 2, 3, 250 };
            string urn = Submit(JobType.ImportSurfaceFromGEOPAK, "my survey_1.tin", content, true);
            Assert.StartsWith("urn:adsk.objects:os.object:autodesk-360-conversion-dwg-alg/1_", urn);

            ForgeJob job = MyJobs().Find(j => j.Id == urn);
            // Right after CreateJob the job is still Busy. FileName is the source name, not the
            // object name made for upload.
            Assert.Equal(JobState.Busy, job.State);
            Assert.Equal(JobType.ImportSurfaceFromGEOPAK, job.JobType);
            Assert.Equal("my survey_1.tin", job.FileName);
            Assert.InRange(job.SubmittedAt, before, DateTime.Now);

            job = WaitWhileRunning(urn);
            Assert.Equal(JobState.Complete, job.State);
            // A finished job carries the result reference that DownloadManifest needs.
            Assert.NotEmpty(job.Result);

            string result = Path.Combine(service.Root, "my survey_1.dwg");
            Assert.True(manager.DownloadManifest(urn, job.Result, result));
            // The result equals the original bytes, not their zip.
            Assert.Equal(content, File.ReadAllBytes(result));

            manager.DeleteJobs(new List<string> { urn });
            Assert.DoesNotContain(MyJobs(), j => j.Id == urn);
            // Removal from the bucket folder can lag behind the job list, so it is polled.
            Assert.True(ServiceFixture.WaitFor(() => !Directory.GetFiles(service.BucketFolder).Any(f => urn.EndsWith(Path.GetFileName(f)))));
        }

        [Fact]
        public void JobWhoseObjectIsNoZipEndsAborted()
        {
            // The source is uploaded as a plain copy, not a zip. The job must end Aborted with no
            // result, and no download can succeed.
            string urn = Submit(JobType.ExportToInRoads, "plan.dwg", new byte[] { 7, 7, 7 }, false);

            ForgeJob job = WaitWhileRunning(urn);
            Assert.Equal(JobState.Aborted, job.State);
            Assert.Null(job.Result);
            Assert.False(manager.DownloadManifest(urn, "anything", Path.Combine(service.Root, "plan.alg")));
        }

        static FieldInfo Field(string name)
        {
            return typeof(BelretecForgeJobManager).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
        }

        /// <summary>
        /// With RunningLocalServer, a job's files also lie in its folders on the local server.
        /// </summary>
        [Fact]
        public void DeletingAJobOnTheLocalServerRemovesItsFolders()
        {
            string input = Path.Combine(service.Root, "local-in"), output = Path.Combine(service.Root, "local-out");
            // Keys must match the manager's private instance field names. Field returns null for a
            // wrong name, and GetValue then throws.
            Dictionary<string, object> local = new Dictionary<string, object> { { "runningLocalServer", true }, { "serverInputFolder", input }, { "serverOutputFolder", output } };
            // The original values are read before any change so the finally block can restore
            // them.
            Dictionary<string, object> saved = local.ToDictionary(f => f.Key, f => Field(f.Key).GetValue(manager));
            try
            {
                foreach (KeyValuePair<string, object> f in local)
                {
                    Field(f.Key).SetValue(manager, f.Value);
                }
                string urn = Submit(JobType.ExportToGEOPAK, "local.dwg", new byte[] { 5 }, true);
                string design = ApiClient.Base64Encode(urn);
                // With a local server set, the upload is also stored as input.zip in a folder
                // named after the urn's Base64.
                Assert.True(File.Exists(Path.Combine(input, design, "input.zip")));
                string results = Path.Combine(output, design);
                Directory.CreateDirectory(results);
                File.WriteAllText(Path.Combine(results, "manifest.json"), "{}");
                // DeleteLocalFile must remove the job's output folder.
                manager.DeleteLocalFile(urn);
                Assert.False(Directory.Exists(results));

                Directory.CreateDirectory(results);
                File.WriteAllText(Path.Combine(results, "manifest.json"), "{}");
                // DeleteManifest with true must remove both the input and output folders.
                Assert.True(manager.DeleteManifest(urn, true));
                Assert.False(Directory.Exists(Path.Combine(input, design)));
                Assert.False(Directory.Exists(results));
            }
            finally
            {
                foreach (KeyValuePair<string, object> f in saved)
                {
                    Field(f.Key).SetValue(manager, f.Value);
                }
            }
        }

        [Fact]
        public void JobsAreSavedPerUserAndDroppedOnceSubmittedBeforeTheCutOff()
        {
            // Earlier jobs are cleared so the list holds only what this test writes.
            manager.DeleteJobs(MyJobs().Select(j => j.Id).ToList());
            string me = BelretecForgeTokenManager.Instance.MyId;
            Assert.False(string.IsNullOrEmpty(me));
            Func<DateTime, ForgeJob> job = t => new ForgeJob
            {
                Id = "urn:adsk.objects:os.object:b/" + BelretecJobUtility.GetObjectName(JobType.ExportToGEOPAK, t, "a.dwg"),
                SubmittedAt = t
            };
            // The jobs are one from an hour ago, one from two days ago (older than MyJobs' one-day
            // cut-off), and one for another user.
            ForgeJob recent = job(DateTime.Now.AddHours(-1)), old = job(DateTime.Now.AddDays(-2)), others = job(DateTime.Now);
            string jobsFile = Path.Combine(service.UserFolder, "userjobs.json");
            BelretecJsonUtils.SaveObjToJsonFile(new List<UserJobs>
            {
                new UserJobs { User = "someone else", Jobs = new List<ForgeJob> { others } },
                new UserJobs { User = me, Jobs = new List<ForgeJob> { old, recent } }
            }, jobsFile);

            // Only this user's recent job comes back: the other user's job is filtered out by user
            // and the old one by date.
            Assert.Equal(new[] { recent.Id }, MyJobs().Select(j => j.Id));

            // The next refresh saves the list again.
            MyJobs();
            // The saved file drops the old job from this user's list and keeps the other user's
            // list as it was.
            List<UserJobs> saved = BelretecJsonUtils.GetObjFromJsonFile<List<UserJobs>>(jobsFile);
            Assert.Equal(new[] { others.Id }, saved.Single(u => u.User == "someone else").Jobs.Select(j => j.Id));
            Assert.Equal(new[] { recent.Id }, saved.Single(u => u.User == me).Jobs.Select(j => j.Id));
        }
    }
}
