/*
 * Calls private static steps of CivilEngineeringDataTranslatorCommands by reflection, feeding them
 * console input or a LoginForm answer. It then checks what they return and what the shared profile
 * and consumer objects hold afterwards. The unit prompt test swaps Console.In and Console.Out and
 * restores both in a finally block. The login test answers the dialog with the token the manager
 * already holds, so the shared sign-in is unchanged.
 */
using ForgeManager;
using RenbeTo;
using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

namespace DrareLix.Tests
{
    /// <summary>
    /// The plug-in's own steps, through the CAD API and A360 stand-ins.
    /// </summary>
    [Collection("service")]
    public class PluginTests
    {
        static object Call(string name)
        {
            // Looks up a non-public, parameterless static method. Invoke boxes the return value,
            // so callers compare it with boxed enums or booleans.
            return typeof(CivilEngineeringDataTranslatorCommands).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        }

        [Fact]
        public void UnitPromptAsksAgainUntilAUnitIsTypedAndOffersTheLastOne()
        {
            TextReader input = Console.In;
            TextWriter output = Console.Out;
            StringWriter prompts = new StringWriter();
            Console.SetOut(prompts);
            try
            {
                // Enter before any valid answer gives an empty default, which is no unit either.
                Console.SetIn(new StringReader("\nfeet\nm\n"));
                // The blank line and feet are both rejected, so the invalid message appears twice
                // before m gives Metric.
                Assert.Equal(UnitType.Metric, Call("getUnitType"));
                Assert.Equal(2, Regex.Matches(prompts.ToString(), "Invalid unit type").Count);

                // A blank line now takes the last unit given, Metric, as the default.
                Console.SetIn(new StringReader("\n"));
                Assert.Equal(UnitType.Metric, Call("getUnitType"));

                // Input that ends before any line gives UnitType.None instead of asking again.
                Console.SetIn(new StringReader(""));
                Assert.Equal(UnitType.None, Call("getUnitType"));
            }
            finally
            {
                Console.SetIn(input);
                Console.SetOut(output);
            }
        }

        [Fact]
        public void LoginDecryptsTheConsumerKeyAndSecretOfTheA360Configuration()
        {
            // Reusing the current token leaves the fixture's sign-in unchanged after Login.
            // expires_in=3599 gives it nearly an hour.
            string address = "http://127.0.0.1:80#access_token=" + BelretecForgeTokenManager.Instance.AccessToken + "&expires_in=3599";
            FormsTests.WhenShown<LoginForm>(f => { FormsTests.Find<TextBox>(f, "textBox_Address").Text = address; FormsTests.Find<Button>(f, "button_Ok").PerformClick(); });

            // Login opens LoginForm modally, and the WhenShown handler above fills it in. The
            // checks that follow show the profile and consumer received the configuration's
            // values.
            Assert.Equal(true, Call("Login"));
            Assert.Equal("standin-consumer-key", A360.Identity.UserProfile.Instance.ComsumerKey);
            Assert.Equal("standin-consumer-secret", A360.Identity.UserProfile.Instance.ConsumerSecret);
            Assert.Equal("standin-storage", A360.Identity.UserProfile.Instance.ServiceId);
            Assert.Equal("standin-consumer-secret", A360.Provider.A360Manager.Consumer.ConsumerSecret);
        }
    }
}
