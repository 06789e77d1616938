using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ClipboadUtility;
using Xunit;

namespace Tests
{
    // Part 001 (Form2TeX) as the program builds it: each test shows the Main form, which runs Main_Load
    // (licence check, clipboard listener, target list), and works it through its own handlers. Needs an
    // X display (xvfb-run); under Mono user32 is the stand-in in stubs/user32.
    public class Form2TeXTests
    {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        // The test runner shadow-copies ClipboadUtility.exe; Mono looks for user32.dll beside the copy.
        static Form2TeXTests()
        {
            var stub = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "user32.dll");
            var beside = Path.Combine(Path.GetDirectoryName(typeof(Main).Assembly.Location), "user32.dll");
            if (File.Exists(stub) && !File.Exists(beside))
                File.Copy(stub, beside);
        }

        static T Get<T>(Main form, string field) => (T)typeof(Main).GetField(field, Any).GetValue(form);

        static void Set(Main form, string field, object value) => typeof(Main).GetField(field, Any).SetValue(form, value);

        static void Pump(int ms = 300)
        {
            for (var end = DateTime.Now.AddMilliseconds(ms); DateTime.Now < end; Thread.Sleep(5))
                Application.DoEvents();
        }

        // Runs action and hands each window it opens (message box, file dialog) to answer, by default closing it.
        // Returns the titles of those windows.
        static List<string> WithDialogs(Action action, Action<Form> answer = null)
        {
            var known = Application.OpenForms.Cast<Form>().ToList();
            var seen = new List<string>();
            using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    var dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => !(f is Main) && !known.Contains(f) && f.Visible);
                    if (dialog == null)
                        return;
                    known.Add(dialog);
                    seen.Add(dialog.Text);
                    (answer ?? (d => d.Close()))(dialog);
                };
                timer.Start();
                action();
                Pump();
            }
            return seen;
        }

        static Main Start()
        {
            var form = new Main();
            Assert.Empty(WithDialogs(form.Show));
            return form;
        }

        static Form Window(string title, bool visible)
        {
            var window = new Form { Text = title, ShowInTaskbar = false };
            if (visible)
                window.Show();
            else
                window.CreateControl();
            Pump();
            return window;
        }

        static IEnumerable<Control> Controls(Control parent) => parent.Controls.Cast<Control>().SelectMany(c => Controls(c).Prepend(c));

        static void Click(Main form, string button) => Get<ToolStripButton>(form, button).PerformClick();

        static void ClipboardUpdate(Main form)
        {
            var message = Message.Create(form.Handle, 0x031D, IntPtr.Zero, IntPtr.Zero);
            typeof(Control).GetMethod("WndProc", Any).Invoke(form, new object[] { message });
        }

        [Fact]
        public void Start_PassesTheLicenceCheckRegistersTheListenerAndListsVisibleTitledWindows()
        {
            using (var target = Window("Form2TeX test target", true))
            using (var hidden = Window("Form2TeX hidden window", false))
            using (var untitled = Window("", true))
            {
                // A failed licence check or listener registration shows a message box (Start fails on any),
                // and a failed licence check lets the 1 ms timer close the form.
                var form = Start();
                Assert.False(form.IsDisposed);
                Assert.True(form.Visible);
                Assert.Equal("TeX", Get<ComboBox>(form, "cbOutputSelect").SelectedItem);
                var targets = Get<ComboBox>(form, "cbActiveProcess");
                Assert.Equal(0, targets.SelectedIndex);
                Assert.Equal("none", targets.SelectedItem);
                var titles = targets.Items.Cast<string>().ToList();
                Assert.Contains("Form2TeX test target", titles);
                Assert.DoesNotContain("Form2TeX hidden window", titles);
                Assert.DoesNotContain("", titles);
                form.Close();
            }
        }

        [Fact]
        public void RefreshButton_ListsTheWindowsOfNowAndSelectsNoneAgain()
        {
            var form = Start();
            var targets = Get<ComboBox>(form, "cbActiveProcess");
            using (var later = Window("Form2TeX later window", true))
            {
                Assert.DoesNotContain("Form2TeX later window", targets.Items.Cast<string>());
                Click(form, "tsbApply");
                Assert.Contains("Form2TeX later window", targets.Items.Cast<string>());
                targets.SelectedItem = "Form2TeX later window";
                later.Hide();
                Pump();
                Click(form, "tsbApply");
                Assert.DoesNotContain("Form2TeX later window", targets.Items.Cast<string>());
                Assert.Equal("none", targets.SelectedItem);
            }
            form.Close();
        }

        [Fact]
        public void OutputSwitch_ShowsTheStoredTexOrOleTextAndCopiesItOnlyWhileAutoCopyIsOn()
        {
            const string tex = "x = 1", ole = "<mml:math><mml:mi>x</mml:mi><mml:mo>=</mml:mo><mml:mn>1</mml:mn></mml:math>";
            var form = Start();
            Set(form, "DataStructTex", tex);
            Set(form, "mmlText", ole);
            var output = Get<ComboBox>(form, "cbOutputSelect");
            var shown = Get<TextBox>(form, "txtResult");

            output.SelectedIndex = 1;
            Assert.Equal(ole, shown.Text);
            Assert.Equal(ole, Clipboard.GetText());
            output.SelectedIndex = 0;
            Assert.Equal(tex, shown.Text);
            Assert.Equal(tex, Clipboard.GetText());

            // Without auto-copy the timer disables the target list and a switch only shows the text.
            Get<CheckBox>(form, "cbAutoCopy").Checked = false;
            Pump();
            Assert.False(Get<ComboBox>(form, "cbActiveProcess").Enabled);
            Clipboard.SetDataObject("kept", true);
            output.SelectedIndex = 1;
            Assert.Equal(ole, shown.Text);
            Assert.Equal("kept", Clipboard.GetText());
            form.Close();
        }

        [Fact]
        public void ClipboardUpdate_ReadsTheOleMathMlAndEndsAtTheHiddenStylesheet()
        {
            var form = Start();
            var shown = Get<TextBox>(form, "txtResult");
            Clipboard.SetDataObject("plain text", true);
            ClipboardUpdate(form);
            Assert.Equal("", shown.Text);
            Assert.Equal("plain text", Clipboard.GetText());

            // The stylesheet is a hidden string: its placeholder cannot be loaded, so the TeX shown is the
            // transform's error text. The OLE text is kept with <ms> written <mml:ms>, and auto-copy leaves the TeX on the clipboard.
            const string mathMl = "<math xmlns=\"http://www.w3.org/1998/Math/MathML\"><ms>a</ms></math>";
            Clipboard.SetData("OLE", new MemoryStream(Encoding.UTF8.GetBytes(mathMl)));
            ClipboardUpdate(form);
            Assert.StartsWith("error: ", shown.Text);
            Assert.Null(Clipboard.GetData("OLE"));
            Assert.Equal(shown.Text, Clipboard.GetText());
            Get<ComboBox>(form, "cbOutputSelect").SelectedIndex = 1;
            Assert.Equal(mathMl.Replace("<ms>", "<mml:ms>"), shown.Text);

            // An empty OLE stream gives the transform's error text and no OLE text, and the handler goes on.
            Clipboard.SetData("OLE", new MemoryStream());
            ClipboardUpdate(form);
            Assert.Equal("", shown.Text);
            Get<ComboBox>(form, "cbOutputSelect").SelectedIndex = 0;
            Assert.StartsWith("error: ", shown.Text);
            form.Close();
        }

        [Fact]
        public void ClipboardUpdate_WithAutoCopyKeepsTheTexForAPasteIntoTheChosenWindowOnly()
        {
            const string mathMl = "<math xmlns=\"http://www.w3.org/1998/Math/MathML\"><mi>x</mi></math>";
            var form = Start();
            var targets = Get<ComboBox>(form, "cbActiveProcess");
            using (var target = Window("Form2TeX paste target", true))
            {
                var box = new TextBox { Dock = DockStyle.Fill };
                target.Controls.Add(box);
                Click(form, "tsbApply");

                // With "none" chosen no paste is sent, even to the window in front.
                var native = typeof(Main).Assembly.GetType("ClipboadUtility.WindowNative");
                native.GetMethod("SetForegroundWindow").Invoke(null, new object[] { native.GetMethod("FindWindow").Invoke(null, new object[] { null, target.Text }) });
                box.Focus();
                Pump();
                Clipboard.SetData("OLE", new MemoryStream(Encoding.UTF8.GetBytes(mathMl)));
                ClipboardUpdate(form);
                Pump();
                Assert.Equal("", box.Text);
                Assert.Equal(Get<TextBox>(form, "txtResult").Text, Clipboard.GetText());

                // The chosen window is brought to the front and pastes the TeX, which stays on the clipboard.
                targets.SelectedItem = "Form2TeX paste target";
                Clipboard.SetData("OLE", new MemoryStream(Encoding.UTF8.GetBytes(mathMl)));
                ClipboardUpdate(form);
                Pump();
                Assert.StartsWith("error: ", box.Text);
                Assert.Equal(box.Text, Clipboard.GetText());
            }
            form.Close();
        }

        [Fact]
        public void SaveButton_WritesTheStoredOleTextWhateverTheOutput()
        {
            var path = Path.Combine(Path.GetTempPath(), "Form2TeX-save-test.tex");
            File.Delete(path);
            var form = Start();
            Set(form, "mmlText", "<mml:ms>a</mml:ms>");
            var dialogs = WithDialogs(() => Click(form, "tsbFolder"), dialog =>
            {
                dialog.ActiveControl.Text = path;
                Controls(dialog).OfType<Button>().First(b => b.Text.Replace("&", "") == "Save").PerformClick();
            });
            Assert.Single(dialogs);
            Assert.Equal("<mml:ms>a</mml:ms>", File.ReadAllText(path));
            form.Close();
            File.Delete(path);
        }

        [Fact]
        public void TransparencySliderSetsOpacityAndTopCheckBoxPinsTheWindow()
        {
            var form = Start();
            var slider = Get<TrackBar>(form, "tbTrans");
            slider.Value = 60;
            typeof(TrackBar).GetMethod("OnScroll", Any).Invoke(slider, new object[] { EventArgs.Empty });
            Assert.Equal(0.6, form.Opacity, 2);

            var top = Get<CheckBox>(form, "cbTop");
            top.CheckState = CheckState.Unchecked;
            Assert.False(form.TopMost);
            top.CheckState = CheckState.Checked;
            Assert.True(form.TopMost);
            form.Close();
        }

        [Fact]
        public void ToolbarButtons_HelpKeepsTheWindowHideHidesItExitClosesIt()
        {
            var form = Start();
            // The help address is a hidden string: its start fails and the failure is ignored.
            Assert.Empty(WithDialogs(() => Click(form, "tsbHeart")));
            Assert.True(form.Visible);

            Click(form, "tsbHideApp");
            Assert.False(form.Visible);
            Assert.False(form.isVisible);

            Click(form, "tsbExit");
            Pump();
            Assert.True(form.IsDisposed);
        }
    }
}
