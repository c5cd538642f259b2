/*
 * Drives the main form under xUnit against a registry kept in temporary files, checking how its
 * buttons reflect and change the Enabled values of connection keys. Each test seeds the
 * connections key, shows the form, finds buttons by name, clicks them and reads the stored values
 * back. Notices raised by a click are closed by a timer whose ticks run while the click is still
 * pumping messages, so the test thread does not wait on them.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using WMConnectionRegistryModifier;
using Xunit;

public class MainFormTests
{
    private const string connSubKeyStr = "Comm\\ConnMgr\\Providers\\{7C4B7A38-5FF7-4bc1-80F6-5DA7870BB1AA}\\Connections\\";
    private const string conn3gStr = "CLUB AIR-EDGE 3G";
    private const string connPHSStr = "CLUB AIR-EDGE";
    private const string otherStr = "Office LAN";

    /// <summary>
    /// Setting the variable here, before any member is used, means the first registry call already
    /// sees the temporary path.
    /// </summary>
    static MainFormTests()
    {
        // Mono's file registry stands in for the device's; each test run gets its own.
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH",
            Path.Combine(Path.GetTempPath(), "wmcrm-tests-" + Guid.NewGuid()));
    }

    /// <summary>Replaces all connections by the given names and Enabled values.</summary>
    private static void Seed(params object[] namesAndEnabled)
    {
        // Passing false lets the delete pass silently when Comm does not exist yet, as on a fresh
        // run, so every seed starts from an empty tree.
        Registry.LocalMachine.DeleteSubKeyTree("Comm", false);
        // Arguments come in name and value pairs, so their count must be even: Seed("A", 1, "B",
        // 0) creates keys A and B with Enabled 1 and 0.
        for (int i = 0; i < namesAndEnabled.Length; i += 2)
        {
            RegistryKey key = Registry.LocalMachine.CreateSubKey(connSubKeyStr + namesAndEnabled[i]);
            key.SetValue("Enabled", namesAndEnabled[i + 1], RegistryValueKind.DWord);
            key.Close();
        }
    }

    private static int Enabled(string name)
    {
        RegistryKey key = Registry.LocalMachine.OpenSubKey(connSubKeyStr + name);
        // The cast relies on Seed storing the value as a DWord, which reads back as an int.
        int value = (int)key.GetValue("Enabled");
        key.Close();
        return value;
    }

    private static MainForm ShowForm()
    {
        MainForm form = new MainForm();
        form.Show();
        // Pumps pending messages so that work queued by showing the form is done before the test
        // checks enabled states and focus.
        Application.DoEvents();
        return form;
    }

    private static Button Find(Form form, string name)
    {
        // Only direct children of the form are searched, matched by Name; null comes back when
        // none matches.
        foreach (Control control in form.Controls)
        {
            if (control.Name == name) return (Button)control;
        }
        return null;
    }

    /// <summary>Clicks a profile button and closes the notice it shows; returns whether one was shown.</summary>
    private static bool ClickAndCloseNotice(MainForm form, string buttonName)
    {
        bool noticeShown = false;
        Timer timer = new Timer();
        timer.Interval = 200;
        // The first open form that is not a MainForm is taken to be the notice; this tick can fire
        // only while the click is pumping messages.
        timer.Tick += delegate
        {
            foreach (Form open in Application.OpenForms)
            {
                if (!(open is MainForm))
                {
                    noticeShown = true;
                    open.Close();
                    return;
                }
            }
        };
        timer.Start();
        Find(form, buttonName).PerformClick();
        // Disposing right after the click stops any later tick, so the result belongs to this
        // click alone.
        timer.Dispose();
        return noticeShown;
    }

    [Fact]
    public void StartEnablesBothProfilesAndFocusesTheEnabledOne()
    {
        // Only the 3G connection is Enabled, which is why focus is expected on its button.
        Seed(conn3gStr, 1, connPHSStr, 0, otherStr, 1);
        MainForm form = ShowForm();

        Assert.True(Find(form, "btn3g").Enabled);
        Assert.True(Find(form, "btnPHS").Enabled);
        Assert.True(Find(form, "btn3g").Focused);
        form.Close();
    }

    [Theory]
    [InlineData("btn3g", conn3gStr, connPHSStr)]
    [InlineData("btnPHS", connPHSStr, conn3gStr)]
    public void SwitchEnablesOnlyTheChosenProfile(string buttonName, string chosen, string other)
    {
        // The chosen profile starts disabled and the rest enabled, so the asserts below can only
        // pass if the click changed every value.
        Seed(chosen, 0, other, 1, otherStr, 1);
        MainForm form = ShowForm();

        Assert.True(ClickAndCloseNotice(form, buttonName));
        // After the switch the chosen key holds 1 and every other connection, including an
        // unrelated one, holds 0.
        Assert.Equal(1, Enabled(chosen));
        Assert.Equal(0, Enabled(other));
        Assert.Equal(0, Enabled(otherStr));
        Assert.True(Find(form, buttonName).Focused);

        // A connection that Mono lists but cannot open (its folder is not in lower case) stops the switch with a message.
        string unopenable = Path.Combine(Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH"),
            "LocalMachine", "comm", "connmgr", "providers", "{7c4b7a38-5ff7-4bc1-80f6-5da7870bb1aa}", "connections", "Unopenable");
        // The folder is made on disk directly and removed before the assert, so a failing assert
        // leaves no stray key behind.
        Directory.CreateDirectory(unopenable);
        bool messageShown = ClickAndCloseNotice(form, buttonName);
        Directory.Delete(unopenable);
        Assert.True(messageShown);
        form.Close();
    }

    [Fact]
    public void ButtonStatesFollowTheKeysAndTheirEnabledValues()
    {
        // With only the PHS key present, the 3G button is expected to be disabled even though PHS
        // itself is off.
        Seed(connPHSStr, 0);
        MainForm form = ShowForm();
        Assert.False(Find(form, "btn3g").Enabled);
        Assert.True(Find(form, "btnPHS").Enabled);
        form.Close();

        // With no keys both profile buttons are off and focus falls to the control panel button.
        Seed();
        form = ShowForm();
        Assert.False(Find(form, "btn3g").Enabled);
        Assert.False(Find(form, "btnPHS").Enabled);
        Assert.True(Find(form, "btnCPL").Focused);
        form.Close();

        // When both profiles are Enabled, neither is preferred and focus again goes to the control
        // panel button.
        Seed(conn3gStr, 1, connPHSStr, 1);
        form = ShowForm();
        Assert.True(Find(form, "btnCPL").Focused);
        form.Close();
    }

    [Fact]
    public void ControlPanelButtonStartsTheControlPanelAndClosesTheWindow()
    {
        MainForm form = ShowForm();

        Find(form, "btnCPL").PerformClick();

        Assert.True(form.IsDisposed);
    }

    [Fact]
    public void CloseButtonClosesTheWindow()
    {
        MainForm form = ShowForm();
        // Non-empty labels show that the button texts were filled in.
        Assert.NotEmpty(Find(form, "btnCPL").Text);
        Assert.NotEmpty(Find(form, "btnClose").Text);

        Find(form, "btnClose").PerformClick();

        Assert.True(form.IsDisposed);
    }
}
