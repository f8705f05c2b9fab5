/*
 * Drives the dermatology REST controller and form object in-process, without a web server. Form
 * builds a request that passes every required-field check, Post sends it through a controller
 * given a bare request with its own configuration, and Page yields the form object without running
 * its constructor; DatabaseTests reuses all three. The tests cover token and required-field
 * rejection, the mock context, and repeated plug-in installs.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Web.Http;
using FormPlugin_Dermatology;
using FormPlugin_Dermatology.RESTApi;
using FormPlugin_Dermatology.RESTApi.Controllers;
using SecondOpinion;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The JSON post's checks, the install and the mock in-process, through the controller, the form
    /// and the mock as their callers use them.
    /// </summary>
    public class PostTests
    {
        internal static DRACRequest.DermatologyFormRequest Form()
        {
            // All four fields the required-field theory clears are set here; the "N" format gives
            // 32 hex digits without dashes, making the visible ID unique per call.
            return new DRACRequest.DermatologyFormRequest
            {
                Patient_VisibleID = "V-" + Guid.NewGuid().ToString("N"), Patient_DOB = new DateTime(1990, 2, 3),
                Referral_Summary = "Rash", Referral_Urgency = 1, DateTime = DateTime.Now, SkinCondition = "Itchy patches"
            };
        }

        /// <summary>
        /// The form as the host holds it to call its methods. Mono's Page constructor would switch this
        /// process to web configuration, which has no application here, so it is left out.
        /// </summary>
        internal static DermatologyForm Page()
        {
            // GetUninitializedObject runs no constructor or field initializer, so every field
            // starts as null or zero and only methods that don't depend on them can be called.
            return (DermatologyForm)FormatterServices.GetUninitializedObject(typeof(DermatologyForm));
        }

        internal static HttpResponseMessage Post(DRACRequest.DermatologyFormRequest form, string authToken = DataContext.StartAuthToken)
        {
            var controller = new DermatologyFormController { Request = new HttpRequestMessage() };
            // Without a configuration on the request, Web API's CreateResponse helpers throw
            // instead of building a response.
            controller.Request.SetConfiguration(new HttpConfiguration());
            return controller.Post(form, authToken);
        }

        [Fact]
        public void UnknownTokenIsUnauthorized()
        {
            Assert.Equal(HttpStatusCode.Unauthorized, Post(Form(), "no-such-token").StatusCode);
        }

        [Theory]
        [InlineData("Patient_VisibleID")]
        [InlineData("Patient_DOB")]
        [InlineData("Referral_Summary")]
        [InlineData("Referral_Urgency")]
        public void MissingRequiredFieldIsBadRequest(string field)
        {
            var form = Form();
            var property = form.GetType().GetProperty(field);
            // Sets the property to its type's default (null for reference types, the zero value
            // for a value type such as Referral_Urgency, 0), so the controller sees that one field
            // as missing.
            property.SetValue(form, property.PropertyType.IsValueType ? Activator.CreateInstance(property.PropertyType) : null);
            Assert.Equal(HttpStatusCode.BadRequest, Post(form).StatusCode);
        }

        [Fact]
        public void MockDbContextQueriesItsArrayAndSavesNothing()
        {
            var mock = new MockDbContext { TestDermatologys = new[] { new Dermatology { DocumentID = 1 }, new Dermatology { DocumentID = 2, SkinCondition = "Dry" } } };
            Assert.Equal("Dry", mock.Dermatologys.Single(d => d.DocumentID == 2).SkinCondition);
            // The mock only serves reads: queries run over its array, while saving throws.
            Assert.Throws<NotImplementedException>(() => mock.SaveChanges());
        }

        [Fact]
        public void InstallPluginRegistersOnce()
        {
            Page().installPlugin();
            // Installing a second time must find the existing registration, so each Single below
            // sees exactly one row.
            Page().installPlugin();
            using (var scope = new SecondOpinion.UnitOfWorkScope())
            {
                PAssembly assembly = Assert.Single(scope.DbContext.PAssemblys.Where(p => p.Namespece == "FormPlugin_Dermatology"));
                Assert.Equal("FormPlugin-Dermatology.dll", assembly.DLL);
                Assert.Equal("Dermatology", Assert.Single(assembly.Relationships).Table2);
                DocumentType type = Assert.Single(scope.DbContext.DocumentTypes.Where(t => t.GUID == "f234a8c5-2cb1-4ea2-ba59-45a982a1f319"));
                // Same instance, not just equal values: within one context the type's PAssembly
                // resolves to the already-tracked assembly.
                Assert.Same(assembly, type.PAssembly);
                Assert.Single(scope.DbContext.Specialties.Where(s => s.Name == "Dermatology"));
            }
        }
    }
}
