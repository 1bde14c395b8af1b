/*
 * Tests drive the form by finding its controls by name and clicking them. Each test links two
 * pseudo-terminals with socat, opens the form's port on the A end, and reads or writes the B end
 * through a SerialPort. Dispose closes the form and kills socat.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using WindowsFormsApplication1;
using Xunit;

public class Tests : IDisposable
{
    string line = Path.GetTempPath() + Guid.NewGuid();
    Process socat;
    SerialPort device;
    Form1 form = new Form1();

    public Tests()
    {
        socat = Process.Start("socat", $"pty,raw,echo=0,link={line}A pty,raw,echo=0,link={line}B");
        // The loop waits until socat has created the B link, because opening the port before then
        // would fail.
        while (!File.Exists(line + "B"))
            Thread.Sleep(10);
        // With a two-second read timeout, a missing byte makes the test fail instead of hang.
        device = new SerialPort(line + "B") { ReadTimeout = 2000 };
        device.Open();
        form.Show();
    }

    public void Dispose()
    {
        form.Dispose();
        socat.Kill();
    }

    T find<T>(string name) where T : Control
    {
        // Single throws unless exactly one control anywhere in the form has this name.
        return (T)form.Controls.Find(name, true).Single();
    }

    void open()
    {
        find<ComboBox>("ports").Text = line + "A";
        find<Button>("open").PerformClick();
    }

    byte[] read(int count)
    {
        byte[] buffer = new byte[count];
        // Read may return fewer bytes than asked for, so the loop adds them up until count is
        // reached.
        for (int done = 0; done < count; )
            done += device.Read(buffer, done, count - done);
        return buffer;
    }

    void sendline(string text)
    {
        find<TextBox>("line").Text = text;
        find<Button>("sendline").PerformClick();
    }

    [Fact]
    public void port_box_lists_the_ports()
    {
        Assert.Equal(SerialPort.GetPortNames(), find<ComboBox>("ports").Items.Cast<string>());
    }

    [Fact]
    public void send_puts_the_nibble_frame_on_the_line()
    {
        open();
        find<NumericUpDown>("control").Text = "1";
        find<NumericUpDown>("adress").Text = 0x12345678.ToString();
        find<NumericUpDown>("data").Text = unchecked((int)0x9ABCDEF0).ToString();
        find<Button>("send").PerformClick();
        // Reading the expected bytes from the test's own values: 0x10, the control value 1, the
        // eight nibbles of 0x12345678 high first, the eight nibbles of 0x9ABCDEF0, then 0x20 and
        // 0.
        Assert.Equal(new byte[] { 0x10, 1, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 0, 0x20, 0 }, read(20));
    }

    [Fact]
    public void send_line_puts_the_text_on_the_line()
    {
        open();
        sendline("hello");
        Assert.Equal("hello", device.ReadLine());
    }

    [Fact]
    public void received_frame_reaches_the_window()
    {
        open();
        object layer2 = form.GetType().GetField("layer2", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        object layer1 = layer2.GetType().GetField("layer1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(layer2);
        // The bytes are n times 13 for n from 0 to 19, which gives 00 up to F7. They arrive in two
        // writes of ten, each followed by a direct call to the handler. Because the expected text
        // is a single line, both halves must be joined before they reach the window.
        byte[] frame = Enumerable.Range(0, 20).Select(n => (byte)(n * 13)).ToArray();
        for (int i = 0; i < 20; i += 10)
        {
            device.Write(frame, i, 10);
            Thread.Sleep(200);
            layer1.GetType().GetMethod("comport_DataReceived").Invoke(layer1, new object[] { null, null });
        }
        Assert.Equal("00 0D 1A 27 34 41 4E 5B 68 75 82 8F 9C A9 B6 C3 D0 DD EA F7", find<TextBox>("received").Text.Trim());
    }

    [Fact]
    public void close_releases_the_port_and_refuses_sends()
    {
        open();
        find<Button>("close").PerformClick();
        // PerformClick runs the handler at once, so the exception from sending on a closed port
        // reaches Assert.Throws.
        Assert.Throws<InvalidOperationException>(() => sendline("x"));
        open();
        sendline("x");
        Assert.Equal("x", device.ReadLine());
    }
}
