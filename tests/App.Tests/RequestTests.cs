/*
 * Tests the offer request popup reached from a seeded measurement's page. OpenRequestForm seeds
 * the measurement, navigates to the popup and returns the open driver. FillIn types the fields
 * that enable sending. Sending goes to a local BackendServer, whose Outbox receives the request as
 * JSON plus the chart image it names. Assertions check the stored request, the failure alert and
 * the field validation.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace App.Tests
{
    public class RequestTests
    {
        /// <summary>
        /// The caller owns and disposes the returned driver.
        /// </summary>
        static AppDriver OpenRequestForm(string backendUrl)
        {
            var app = new AppDriver(backendUrl: backendUrl, installData: true);
            SavedMeasurement.Write(app.DataPath, "Büro Nord", new DateTime(2026, 6, 1, 9, 0, 0));
            app.Do("tap Ihre Messungen");
            app.Do("tap Büro Nord");
            app.WaitForScreen("PRODUKTVORSCHLÄGE");
            app.Do("tap Angebot anfragen");
            app.WaitForScreen("-- popup RequestView --");
            return app;
        }

        /// <summary>
        /// These five fields are enough to enable Senden; E-Mail stays empty and is validated only
        /// once something is typed.
        /// </summary>
        static void FillIn(AppDriver app)
        {
            app.Do("type Firma = Muster GmbH");
            app.Do("type Name = Max Muster");
            app.Do("type Telefon = 0301234");
            app.Do("type PLZ = 10115");
            app.Do("type Ort = Berlin");
        }

        [Fact]
        public void SendPostsTheRequestWithTheChartAndKeepsTheContactForNextTime()
        {
            using var backend = new BackendServer();
            using var app = OpenRequestForm(backend.Url);
            FillIn(app);
            app.Do("tap Senden");
            app.WaitForOutput("[toast] Ihre Anfrage wurde gesendet.");
            Assert.DoesNotContain("popup", app.Screen);

            // Exactly one JSON request must be in the outbox; its Measurement part carries the
            // seeded name and room.
            var stored = JObject.Parse(File.ReadAllText(Directory.GetFiles(backend.Outbox, "*.json").Single()));
            Assert.Equal("Muster GmbH", (string)stored["Company"]);
            Assert.Equal("Büro Nord", (string)stored["Measurement"]["Name"]);
            Assert.Equal(5.0, (double)stored["Measurement"]["Room"]["Length"]);
            // The Image field names a file in the outbox whose first bytes are the PNG signature
            // that SavedMeasurement wrote as the chart.
            var png = File.ReadAllBytes(Path.Combine(backend.Outbox, (string)stored["Measurement"]["Image"]));
            Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, png.Take(4));

            // Opening the form again shows the contact typed before.
            app.Do("tap Angebot anfragen");
            Assert.Contains("Firma: [Muster GmbH]", app.WaitForScreen("-- popup RequestView --"));
        }

        [Fact]
        public void FailingServerShowsTheErrorAndKeepsTheForm()
        {
            using var backend = new BackendServer();
            // The extra path segment makes the backend refuse the request, so nothing reaches the
            // outbox and the popup stays open.
            using var app = OpenRequestForm(backend.Url + "missing/");
            FillIn(app);
            app.Do("tap Senden");

            app.WaitForOutput("[alert] Fehler: Die Anfrage konnte nicht gesendet werden.");
            Assert.Contains("-- popup RequestView --", app.WaitForScreen("[Abbrechen]"));
            Assert.Empty(Directory.GetFiles(backend.Outbox));
        }

        [Fact]
        public void SendNeedsTheRequiredFieldsAndAWellFormedEmail()
        {
            // The test never taps Senden, so only the form's validation runs.
            using var app = OpenRequestForm("http://127.0.0.1:9/");
            Assert.Contains("[Senden] (disabled)", app.Screen);
            // Clearing Firma and moving on to another field shows the required-field message.
            app.Do("type Firma =");
            app.Do("type Name = Max Muster");
            Assert.Contains("Bitte geben Sie eine Firma ein.", app.Screen);

            FillIn(app);
            // The appended newline lets "[Senden]\n" match when the button is the last line, and
            // the match fails if "(disabled)" follows.
            Assert.Contains("[Senden]\n", app.Screen.Replace("\r", "") + "\n");
            Assert.DoesNotContain("[Senden] (disabled)", app.Screen);

            // An incomplete address disables sending again even though the required fields are
            // filled.
            app.Do("type E-Mail = max@");
            Assert.Contains("Bitte geben Sie eine gültige E-Mail-Adresse ein.", app.Screen);
            Assert.Contains("[Senden] (disabled)", app.Screen);
            app.Do("type E-Mail = max@example.com");
            Assert.DoesNotContain("[Senden] (disabled)", app.Screen);
        }
    }
}
