/*
 * Checks the start-up and activation screen: the application's timer, the form's views, how typed
 * activation codes are formatted, and the confirm-before-closing dialog. The first three tests
 * drive the inherited Host directly and read its Screen text, while the last runs a scripted
 * session through RunDevice, because confirming the close ends the process.
 */
using System.Reflection;
using System.Timers;
using Android.App;
using SydeNex.Droid;
using SydeNex.Droid.Activities;
using Xunit;

namespace SydeNex.Tests
{
    public class StartTests : DeviceTest
    {
        [Fact]
        public void StartRunsTheApplicationAndOpensTheActivationForm()
        {
            // The timer is private, so it is read by reflection from the running application
            // instance.
            var timer = (Timer)typeof(MainApplication).GetField("_timer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Application.Context);
            Assert.True(timer.Enabled);
            // 300000 ms is five minutes.
            Assert.Equal(300000, timer.Interval);
            Assert.IsType<ActivationActivity>(Host.Activity);
            var screen = Host.Screen();
            foreach (var id in new[] { "txtViewHeading", "txtEditActivationCode", "imgbtnScan", "imgbtnDone" })
                Assert.Contains(id, screen);
            Assert.Contains("txtViewModule TextView \"" + AppResource.AppVersion + "\"", screen);
        }

        [Fact]
        public void TypingFormatsTheCodeAndEnablesDoneOnlyWhenComplete()
        {
            // Five characters split into a group of three and a dash, giving "ABC-12", and Done
            // stays disabled.
            Host.Type("txtEditActivationCode", "ABC12");
            Assert.Equal("ABC-12", Host.View<Android.Widget.EditText>("txtEditActivationCode").Text);
            Assert.False(Host.View<Android.Views.View>("imgbtnDone").Enabled);
            Host.Type("txtEditActivationCode", "34567");
            // Ten characters typed in total, yet only nine appear as three groups of three, and
            // Done becomes enabled.
            Assert.Equal("ABC-123-456", Host.View<Android.Widget.EditText>("txtEditActivationCode").Text);
            Assert.True(Host.View<Android.Views.View>("imgbtnDone").Enabled);
        }

        [Fact]
        public void BackAsksBeforeClosingAndCancelKeepsTheScreen()
        {
            Host.Back();
            var screen = Host.Screen();
            Assert.Contains(AppResource.ClosingHeader, screen);
            Assert.Contains(AppResource.ConfirmClosing, screen);
            Host.Dialog(AppResource.ClosingCancel);
            Assert.IsType<ActivationActivity>(Host.Activity);
            Assert.DoesNotContain(AppResource.ConfirmClosing, Host.Screen());
        }

        [Fact]
        public void ConfirmingTheClosingDialogEndsTheProcess()
        {
            // Each line of the script is one host command; if "> screen" is missing from the
            // output, the process exited before the third command ran.
            var (code, output) = RunDevice("back\ndialog " + AppResource.ClosingConfirm + "\nscreen\n");
            Assert.Equal(0, code);
            Assert.Contains(AppResource.ConfirmClosing, output);
            Assert.DoesNotContain("> screen", output);
        }
    }
}
