/*
 * Posts dermatology forms through the in-process controller helper from PostTests, then opens the
 * host's and the plug-in's units of work to check what was stored: document, patient, referral,
 * form row, comments and the plug-in database itself. Posted asserts an OK answer and unwraps the
 * controller's result, Rows reads plug-in rows, and AddToHost seeds host tables before a post. The
 * tests share real databases and never clear them, so each matches only rows keyed by the IDs its
 * own post produced; the fresh visible ID in every form keeps earlier runs from matching.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using FormPlugin_Dermatology;
using FormPlugin_Dermatology.RESTApi;
using SecondOpinion;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The JSON post, delete and the plug-in database's creation against MariaDB, one test at a time.
    /// </summary>
    [Collection("database")]
    public class DatabaseTests
    {
        static DRACResponse.DermatologyFormResponse Posted(DRACRequest.DermatologyFormRequest form)
        {
            // The status is checked before the cast, so a rejected post fails on its status code
            // rather than on an invalid cast.
            HttpResponseMessage response = PostTests.Post(form);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            // The controller's answer sits in ObjectContent as the object itself, unserialized, so
            // it can be cast straight back to the response type.
            return (DRACResponse.DermatologyFormResponse)((ObjectContent)response.Content).Value;
        }

        /// <summary>
        /// Loads the whole table with ToList before filtering, so the predicate runs in memory as a
        /// plain delegate and need not be translatable by the database provider; ToArray
        /// materialises the result before the scope is disposed.
        /// </summary>
        static Dermatology[] Rows(Func<Dermatology, bool> match)
        {
            using (var scope = new FormPlugin_Dermatology.UnitOfWorkScope()) return scope.DbContext.Dermatologys.ToList().Where(match).ToArray();
        }

        static void AddToHost(object row)
        {
            // Each seed commits in its own scope, so the row is stored before the post under test
            // opens another one.
            using (var host = new SecondOpinion.UnitOfWorkScope())
            {
                host.DbContext.Add(row);
                host.SaveChanges();
            }
        }

        [Fact]
        public void PostStoresPatientReferralDocumentAndForm()
        {
            var form = PostTests.Form();
            var answer = Posted(form);
            using (var host = new SecondOpinion.UnitOfWorkScope())
            {
                Document document = host.DbContext.Documents.Single(d => d.DocumentID == answer.DocumentID);
                Assert.Equal(new[] { answer.PatientID, answer.ReferralID }, new[] { document.Patient.PatientID, document.Referral.ReferralID });
                // No lookup entry exists for this fresh visible ID, so the patient's last name is
                // expected to be Anonymous, and the summary comes from Referral_Summary.
                Assert.Equal(form.Patient_VisibleID + " Anonymous Rash", document.Patient.VisibleID + " " + document.Patient.LastName + " " + document.Referral.Summary);
            }
            Dermatology row = Assert.Single(Rows(d => d.DocumentID == answer.DocumentID));
            // Form sets no Allergies; string concatenation turns null into empty, so a null and an
            // empty value both compare as the bare separator.
            Assert.Equal("Itchy patches|", row.SkinCondition + "|" + row.Allergies);
            Assert.Equal("Itchy patches", answer.SkinCondition);
        }

        [Fact]
        public void SamePostIDReturnsTheStoredForm()
        {
            var form = PostTests.Form();
            // A fresh PostID, so the repeated post matches only the form this test stored.
            form.PostID = Guid.NewGuid().ToString();
            int first = Posted(form).DocumentID;
            Assert.Equal(first, Posted(form).DocumentID);
            // One row proves the second post returned the stored form instead of saving another.
            Assert.Single(Rows(d => d.PostID == form.PostID));
        }

        [Fact]
        public void NationalIdFoundInLookupNamesThePatient()
        {
            var form = PostTests.Form();
            // The lookup holds the ID upper-cased while Form builds it from lower-case hex, so
            // this passes only if the post matches the ID regardless of case.
            AddToHost(new ePatientLookup { OMANGID = form.Patient_VisibleID.ToUpper(), PatientName = "Lesego Tau Molefe", DOB = new DateTime(1975, 1, 2), FacilityNumber = "F-7" });
            var answer = Posted(form);
            using (var host = new SecondOpinion.UnitOfWorkScope())
            {
                Patient patient = host.DbContext.Documents.Single(d => d.DocumentID == answer.DocumentID).Patient;
                // Expected values come from the lookup, not the form: first and last words of the
                // three-word name, the facility number as SPatientID, and the lookup's birth date
                // rather than the form's.
                Assert.Equal("Lesego Molefe F-7 1975-01-02", patient.FirstName + " " + patient.LastName + " " + patient.SPatientID + " " + patient.DateOfBirth.ToString("yyyy-MM-dd"));
            }
        }

        [Fact]
        public void PostSucceedsWithDashboardConnections()
        {
            User user = new SecondOpinion.UnitOfWorkScope().DbContext.Users.First();
            foreach (string group in new[] { "tabWRIHC", "tabWRATM", "tabUR" })
            {
                // One connection per dashboard group, named after it; the post has to get through
                // its SignalR notifications to these groups and still answer OK.
                AddToHost(new SigRConnection { ConnectionId = group, DashGroup = group, User = user });
            }
            Posted(PostTests.Form());
        }

        [Fact]
        public void DeleteRemovesFormDocumentAndComments()
        {
            int id = Posted(PostTests.Form()).DocumentID;
            Document document = new SecondOpinion.UnitOfWorkScope().DbContext.Documents.Single(d => d.DocumentID == id);
            // A comment on the document, so the delete must remove dependent comments as well as
            // the document.
            AddToHost(new Comment { Document = document });

            Assert.True(PostTests.Page().delete(id));
            Assert.Empty(Rows(d => d.DocumentID == id));
            Assert.Empty(SecondOpinion.DataContext.Rows<Comment>(c => c.Document == document));
            Assert.Empty(new SecondOpinion.UnitOfWorkScope().DbContext.Documents.Where(d => d.DocumentID == id));
        }

        [Fact]
        public void DeleteWithoutDocumentRemovesTheFormAndAnswersFalse()
        {
            int id = Posted(PostTests.Form()).DocumentID;
            using (var host = new SecondOpinion.UnitOfWorkScope())
            {
                // Removing only the host document leaves the plug-in row without a document.
                host.DbContext.Remove(host.DbContext.Documents.Single(d => d.DocumentID == id));
                host.SaveChanges();
            }
            // Delete answers false for the missing document but must still remove the plug-in's
            // form row.
            Assert.False(PostTests.Page().delete(id));
            Assert.Empty(Rows(d => d.DocumentID == id));
        }

        [Fact]
        public void StartCreatesTheDatabaseAndThenKeepsIt()
        {
            // The plug-in's initializer is set first so that Initialize(true) below, which runs it
            // even if it has run before, recreates the just-deleted database with it.
            PostTests.Page().setDBInitializer();
            using (var context = new fpDermatologyDbContext())
            {
                context.Database.Delete();
                context.Database.Initialize(true);
            }
            int id = Posted(PostTests.Form()).DocumentID;
            using (var context = new fpDermatologyDbContext())
            {
                // Initializing again after the post must keep the existing database and its row,
                // not recreate it.
                context.Database.Initialize(true);
                Assert.Single(context.Dermatologys.Where(d => d.DocumentID == id));
            }
        }
    }
}
