using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using FormPlugin_Dermatology;
using FormPlugin_Dermatology.RESTApi;
using FormPlugin_Dermatology.RESTApi.Controllers;
using SecondOpinion;
using Xunit;

namespace Tests
{
    /// <summary>
    /// J8 and J1 in-process, through the controller and the form as the host calls them.
    /// </summary>
    public class PostTests
    {
        static DRACRequest.DermatologyFormRequest Form()
        {
            return new DRACRequest.DermatologyFormRequest
            {
                Patient_VisibleID = "V-" + Guid.NewGuid().ToString("N"), Patient_DOB = new DateTime(1990, 2, 3),
                Referral_Summary = "Rash", Referral_Urgency = 1, DateTime = DateTime.Now, SkinCondition = "Itchy patches"
            };
        }

        static HttpResponseMessage Post(DRACRequest.DermatologyFormRequest form, string authToken = DataContext.StartAuthToken)
        {
            var controller = new DermatologyFormController { Request = new HttpRequestMessage() };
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
            property.SetValue(form, property.PropertyType.IsValueType ? Activator.CreateInstance(property.PropertyType) : null);
            Assert.Equal(HttpStatusCode.BadRequest, Post(form).StatusCode);
        }

        [Fact]
        public void InstallPluginRegistersOnce()
        {
            new DermatologyForm().installPlugin();
            new DermatologyForm().installPlugin();
            using (var scope = new SecondOpinion.UnitOfWorkScope())
            {
                PAssembly assembly = Assert.Single(scope.DbContext.PAssemblys.Where(p => p.Namespece == "FormPlugin_Dermatology"));
                Assert.Equal("FormPlugin-Dermatology.dll", assembly.DLL);
                Assert.Equal("Dermatology", Assert.Single(assembly.Relationships).Table2);
                DocumentType type = Assert.Single(scope.DbContext.DocumentTypes.Where(t => t.GUID == "f234a8c5-2cb1-4ea2-ba59-45a982a1f319"));
                Assert.Same(assembly, type.PAssembly);
                Assert.Single(scope.DbContext.Specialties.Where(s => s.Name == "Dermatology"));
            }
        }
    }
}
