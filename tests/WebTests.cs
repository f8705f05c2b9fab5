/*
 * Tests the served web application over real HTTP at the address in the AppUrl setting. Get
 * fetches a page and Press posts it back the way a browser would, copying the page's own hidden,
 * text and checked radio inputs, so every postback must be built from the page the previous step
 * returned. Attribute and Label read values out of the returned HTML with regular expressions, and
 * Saved creates a stored form and returns its document ID for the tests that open, edit, cancel or
 * view it.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The web jobs over HTTP, against the app that the test command serves.
    /// </summary>
    public class WebTests
    {
        /// <summary>
        /// Redirects are not followed, so a test can check a redirect's status and Location header
        /// itself; one client serves all tests.
        /// </summary>
        static readonly HttpClient Client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false })
        {
            BaseAddress = new Uri(ConfigurationManager.AppSettings["AppUrl"])
        };

        /// <summary>
        /// Carries the auth token and ends in "&amp;" so more query parameters can be appended;
        /// NewForm opens an unsaved form under referral 1.
        /// </summary>
        const string Form = "DermatologyForm.aspx?AuthToken=start-user-token&";
        const string NewForm = Form + "ParentIDType=Referral&ParentID=1";

        static string Get(string url)
        {
            // Blocks on the task; GetStringAsync throws on a non-success status, which fails the
            // calling test.
            return Client.GetStringAsync(url).Result;
        }

        /// <summary>
        /// Posts the page back as a browser would with this button pressed: its hidden and text
        /// inputs and checked radios, with the given fields (name, value, ...) changed.
        /// </summary>
        static string Press(string url, string page, string button, params string[] fields)
        {
            // The pressed button is posted with its name as value, which is how the server learns
            // which button was clicked.
            var values = new Dictionary<string, string> { { button, button } };
            // Only self-closed tags written as "<input .../>" are picked up.
            foreach (Match input in Regex.Matches(page, "<input([^>]*)/>"))
            {
                string tag = input.Groups[1].Value, name = Attribute(tag, "name"), type = Attribute(tag, "type");
                // Unchecked radios and other input types are left out, as a browser omits them; an
                // input without a value attribute posts "".
                if (type == "hidden" || type == "text" || (type == "radio" && tag.Contains("checked"))) values[name] = Attribute(tag, "value") ?? "";
            }
            // Fields come in name/value pairs applied after the page's inputs, so they win: for a
            // radio group the value is the chosen radio's id, as in "HIVStatus", "rbHIVPos".
            for (int i = 0; i < fields.Length; i += 2) values[fields[i]] = fields[i + 1];
            return Client.PostAsync(url, new FormUrlEncodedContent(values)).Result.Content.ReadAsStringAsync().Result;
        }

        static string Attribute(string tag, string name)
        {
            // Needs a space before the name and a double-quoted value; returns null when the
            // attribute is absent, and decodes entities otherwise.
            Match value = Regex.Match(tag, " " + name + "=\"([^\"]*)\"");
            return value.Success ? WebUtility.HtmlDecode(value.Groups[1].Value) : null;
        }

        static string Label(string page, string id)
        {
            // Text from the element with this id up to the next "<", entity-decoded, so "&amp;"
            // compares as "&"; a missing id gives "" because a failed match's group value is
            // empty.
            return WebUtility.HtmlDecode(Regex.Match(page, "id=\"" + id + "\">([^<]*)<").Groups[1].Value);
        }

        /// <summary>
        /// Fills in a new form with this skin condition and submits it; returns the saved form's
        /// document id, as the page tells the host's frame.
        /// </summary>
        static int Saved(string skinCondition)
        {
            // Only the skin condition is typed in; every other field keeps the new page's
            // defaults.
            string page = Press(NewForm, Get(NewForm), "btnSubmit", "txtSkinCondition", skinCondition);
            // The saved page reports the new document ID through a script call to the host frame;
            // int.Parse throws if that call is missing.
            return int.Parse(Regex.Match(page, @"ObjHandler\.formChanged\('Document', '(\d+)'\)").Groups[1].Value);
        }

        [Fact]
        public void WithoutUserTheFormInstallsAndSendsToSignIn()
        {
            HttpResponseMessage response = Client.GetAsync("DermatologyForm.aspx").Result;
            // With no auth token, the page answers with a redirect to the sign-in page instead of
            // a form.
            Assert.Equal(HttpStatusCode.Found, response.StatusCode);
            Assert.EndsWith("/signin.aspx", response.Headers.Location.ToString());
        }

        [Fact]
        public void NewFormIsFilledInAndSubmitted()
        {
            string page = Get(NewForm);
            Assert.Contains("Mpho Kgosi", page);
            // The HIV status defaults to the unknown radio being checked.
            Assert.Matches("id=\"rbHIVUnk\"[^>]*checked", page);
            Assert.DoesNotContain("id=\"pnlRead\"", page);

            page = Press(NewForm, page, "btnSubmit", "txtSkinCondition", "Scaly & red patches", "HIVStatus", "rbHIVPos", "AbsenceOfService", "rbAbsenceOfServiceOther", "txtAbsenceOfServiceOther", "Ask a friend");
            // The labels show the stored answers as text, and choosing the other
            // absence-of-service option shows "Other: " before the typed reason.
            Assert.Equal("Scaly & red patches|Positive|Other: Ask a friend", Label(page, "lblSkinCondPresent") + "|" + Label(page, "lblHIVStatus") + "|" + Label(page, "lblInAbsOfTeleService"));
            Assert.DoesNotContain("id=\"pnlEdit\"", page);
        }

        [Fact]
        public void SavedFormOpensWithButtonsAndAuthorContactInfo()
        {
            int id = Saved("Open me");
            string page = Get(Form + "ObjectID=" + id);
            Assert.Equal("Open me", Label(page, "lblSkinCondPresent"));
            // The raw page HTML-encodes the quotes of this script call as &#39;.
            Assert.Contains("parent.ObjHandler.open(&#39;Referral&#39;, &#39;1&#39;)", page);
            foreach (string shown in new[] { "id=\"btnEdit\"", "Neo Sebina", "neo.sebina@example.org", "+267 7100 0001", "1 Hospital Way, Gaborone" }) Assert.Contains(shown, page);
        }

        [Fact]
        public void EditChangesTheSavedAnswers()
        {
            string url = Form + "ObjectID=" + Saved("Before");
            // Pressing Edit returns the page in edit mode, with the stored answer back in the text
            // input.
            string page = Press(url, Get(url), "btnEdit");
            Assert.Equal("Before", Attribute(Regex.Match(page, "<input[^>]*txtSkinCondition[^>]*>").Value, "value"));
            page = Press(url, page, "btnSubmit", "txtSkinCondition", "After");
            Assert.Equal("After", Label(page, "lblSkinCondPresent"));
            // A fresh GET shows the change was stored, not just echoed by the postback.
            Assert.Equal("After", Label(Get(url), "lblSkinCondPresent"));
        }

        [Fact]
        public void CancelShowsStoredAnswersOrClosesANewForm()
        {
            string url = Form + "ObjectID=" + Saved("Kept");
            // Edit, change the text, then Cancel: the label must still show the stored answer.
            string page = Press(url, Press(url, Get(url), "btnEdit"), "btnCancel", "txtSkinCondition", "Dropped");
            Assert.Equal("Kept", Label(page, "lblSkinCondPresent"));

            // Cancelling an unsaved form closes it with document ID 0, since nothing was stored.
            Assert.Contains("parent.ObjHandler.close('Document', '0')", Press(NewForm, Get(NewForm), "btnCancel"));
        }

        [Fact]
        public void WebViewHidesButtonsAndHeader()
        {
            string page = Get(Form + "webview=1&ObjectID=" + Saved("In the app"));
            Assert.Equal("In the app", Label(page, "lblSkinCondPresent"));
            foreach (string hidden in new[] { "btnEdit", "btnNavigate", "btnOpen", "documentheader" }) Assert.DoesNotContain(hidden, page);
        }

        [Fact]
        public void ApiAnswersWithTheStoredForm()
        {
            string json = "{\"Patient_VisibleID\":\"WEB-" + Guid.NewGuid() + "\",\"Patient_DOB\":\"1990-01-01\",\"Referral_Summary\":\"Rash\",\"Referral_Urgency\":1,\"Allergies\":\"Penicillin\"}";
            HttpResponseMessage response = Client.PostAsync("api/DermatologyForm?AuthToken=start-user-token", new StringContent(json, Encoding.UTF8, "application/json")).Result;
            string answer = response.Content.ReadAsStringAsync().Result;
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Matches("\"DocumentID\":[1-9].*\"Allergies\":\"Penicillin\"", answer);
        }

        [Fact]
        public void MasterPageFramesItsContentPage()
        {
            // Writes a content page into the served source folder, four levels up from the test
            // output, that fills the master page's MainContent placeholder; the finally block
            // deletes it even when an assertion fails.
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../src/SiteMasterTest.aspx");
            File.WriteAllText(file, "<%@ Page Language=\"C#\" MasterPageFile=\"~/SiteMaster.Master\" %>\n" +
                "<asp:Content ContentPlaceHolderID=\"MainContent\" runat=\"server\">The page's own content</asp:Content>");
            try
            {
                string page = Get("SiteMasterTest.aspx");
                // The response must hold both the content page's text and the master page's own
                // header links and sign-in text.
                foreach (string shown in new[] { "The page's own content", "HeadHomeLink\"", "HeadAboutLink\"", "Sign in" }) Assert.Contains(shown, page);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
