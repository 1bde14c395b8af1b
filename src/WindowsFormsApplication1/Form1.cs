/*
 * Builds a window whose controls pass user input to a layer2 object created with the form itself.
 * Its buttons open or close the port named in the combo box, send a control, address and data
 * triple, or send a line of text. setreceived shows incoming bytes as hex, one line per call. The
 * tests find each control by its Name, so every name must stay unique and unchanged.
 */
using System;
using System.Windows.Forms;
namespace WindowsFormsApplication1
{
    public class Form1 : Form
    {
        layer2 layer2;
        ComboBox ports = new ComboBox { Name = "ports" };
        /// <summary>
        /// Control accepts only 0 to 255, while address and data accept any int, so a negative int
        /// such as 0x9ABCDEF0 also fits.
        /// </summary>
        NumericUpDown control = number("control", 0, 255);
        NumericUpDown adress = number("adress", int.MinValue, int.MaxValue);
        NumericUpDown data = number("data", int.MinValue, int.MaxValue);
        TextBox line = new TextBox { Name = "line" };
        TextBox received = new TextBox { Name = "received", Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Width = 560, Height = 200 };

        public Form1()
        {
            layer2 = new layer2(this);
            Size = new System.Drawing.Size(840, 360);
            // The port list is filled once, at construction, so ports that appear later are not
            // listed.
            ports.Items.AddRange(layer2.getports());
            FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill };
            // The handlers read the boxes' Text when clicked and parse it with int.Parse, so an
            // exception in a handler reaches the caller of the click.
            panel.Controls.AddRange(new Control[] {
                ports, button("open", "Open", () => layer2.opencomport(ports.Text)), button("close", "Close", layer2.closecomport),
                label("Control"), control, label("Address"), adress, label("Data"), data,
                button("send", "Send", () => layer2.sendbytearray(int.Parse(control.Text), int.Parse(adress.Text), int.Parse(data.Text))),
                line, button("sendline", "Send line", () => layer2.sendstring(line.Text)), received });
            Controls.Add(panel);
        }
        static NumericUpDown number(string name, decimal minimum, decimal maximum)
        {
            return new NumericUpDown { Name = name, Minimum = minimum, Maximum = maximum };
        }
        static Label label(string text)
        {
            return new Label { Text = text, AutoSize = true };
        }
        static Button button(string name, string text, Action click)
        {
            Button button = new Button { Name = name, Text = text };
            // The handler ignores the sender and event arguments and just runs the given action.
            button.Click += (sender, e) => click();
            return button;
        }
        public void setreceived(byte[] rx)
        {
            // When called from a thread other than the window's, Invoke runs setreceived again on
            // the window's thread and waits for it. For example, bytes 0x0D and 0x1A are appended
            // as "0D 1A" followed by a newline.
            if (InvokeRequired)
                Invoke(new Action<byte[]>(setreceived), rx);
            else
                received.AppendText(BitConverter.ToString(rx).Replace('-', ' ') + Environment.NewLine);
        }
    }
}
