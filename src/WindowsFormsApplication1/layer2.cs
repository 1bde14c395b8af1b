/*
 * Sits between Form1 and layer1. It creates and owns its layer1, passes port calls straight
 * through, packs command fields into a 10-byte array, and sends each received block on to the
 * form.
 */
using System;
using System.Text;
using System.IO.Ports;
namespace WindowsFormsApplication1
{
    class layer2
    {
        Form1 form1;
        layer1 layer1;
        public layer2(Form1 form1)
        {
            this.form1 = form1;
            layer1 = new layer1(this);
        }

        public string[] getports()
        {
            return layer1.getports();
        }
        public void opencomport(string portname)
        {
            layer1.opencomport(portname);
        }
        public void closecomport()
        {
            layer1.closecomport();
        }

        /// <summary>
        /// control must be 0..255, or Convert.ToByte throws OverflowException. On a little-endian
        /// machine, adress and data go most significant byte first, so adress 0x12345678 fills
        /// tx[1..4] with 12 34 56 78.
        /// </summary>
        public void sendbytearray(int control, int adress, int data)
        {
            byte[] tx=new byte[10];
            byte[] adress_reg = BitConverter.GetBytes(adress);
            byte[] data_reg = BitConverter.GetBytes(data);
            tx[0] = Convert.ToByte(control);
            tx[1] = adress_reg[3];
            tx[2] = adress_reg[2];
            tx[3] = adress_reg[1];
            tx[4] = adress_reg[0];
            tx[5] = data_reg[3];
            tx[6] = data_reg[2];
            tx[7] = data_reg[1];
            tx[8] = data_reg[0];
            layer1.sendbytearray(tx);
        }
        public void sendstring(string line)
        {
            layer1.sendstring(line);
        }
        /// <summary>
        /// Called from layer1's DataReceived handler, so it runs on the serial event thread, not
        /// the UI thread.
        /// </summary>
        public void setreceived(byte[] rx)
        {
            form1.setreceived(rx);
        }
        
    }
}
