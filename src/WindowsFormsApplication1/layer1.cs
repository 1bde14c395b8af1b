/*
 * Serial transport for layer2. Each 10-byte command is split into twenty nibble bytes with start
 * and end marks and written to a COM port at 9600 baud. Arriving data is taken in 20-byte blocks
 * and passed up through layer2.setreceived. opencomport must run before any send or receive, and
 * the layer2 given to the constructor receives every incoming block.
 */
using System;
using System.IO.Ports;
namespace WindowsFormsApplication1
{
    class layer1
    {
        Form1 form1;
        layer2 layer2;
        byte[] serialtreiberbuffer = new byte[19];
        public byte[] rx = new byte[20];
        SerialPort comport = new SerialPort();


        public layer1(layer2 layer2)
        {
            this.layer2 = layer2;
        }
        /// <summary>
        /// Other settings stay at SerialPort defaults (8 data bits, no parity, one stop bit). Open
        /// throws if the port is missing, busy or already open.
        /// </summary>
        public void opencomport(string portname)
        {

            comport.BaudRate = 9600;
            comport.PortName = portname;
            comport.ReadTimeout = 200;
            // Removing the handler before adding it keeps a reopened port from raising the event
            // twice per arrival.
            comport.DataReceived -= comport_DataReceived;
            comport.DataReceived += new SerialDataReceivedEventHandler(comport_DataReceived);
            comport.Open();
        }
        /// <summary>
        /// Runs on a thread-pool thread, not the UI thread. With fewer than 20 bytes waiting it
        /// does nothing, and later arrivals fire it again. A fresh 20-byte array is built for each
        /// block.
        /// </summary>
        public void comport_DataReceived(Object sender, SerialDataReceivedEventArgs e)
        {
            if (comport.BytesToRead < 20)
                return;
           byte[] rx=new byte[20];
            comport.Read(rx, 0, 20);       
            layer2.setreceived(rx);

        } 
        public void closecomport()
        {
            comport.Close();
        } 
        public string[] getports()
        {
            return SerialPort.GetPortNames();
        }


        /// <summary>
        /// Needs tx to hold at least 10 bytes. Output byte 2k is the high nibble of tx[k] and byte
        /// 2k+1 is its low nibble, so each value is 0..15. Bit 0x10 marks the first byte and bit
        /// 0x20 the nineteenth. Example: tx[0]=0xA5 gives output[0]=0x1A and output[1]=0x05.
        /// </summary>
        public void sendbytearray(byte[] tx)
        {           
            byte[] output=new byte[20];
             output[0] = tx[0];
             output[0] >>= 4;
             output[0] = (byte)(output[0] | 0b00010000);

             output[1] = tx[0];
             output[1]= (byte)(output[1]& 0b00001111);

             output[2] = tx[1];
             output[2] >>= 4;

             output[3] = tx[1];
             output[3] = (byte)(output[3] & 0b00001111);

             output[4] = tx[2];
             output[4] >>= 4;

             output[5] = tx[2];
             output[5] = (byte)(output[5] & 0b00001111);

             output[6] = tx[3];
             output[6] >>= 4;

             output[7] = tx[3];
             output[7] = (byte)(output[7] & 0b00001111);

             output[8] = tx[4];
             output[8] >>= 4;

             output[9] = tx[4];
             output[9] = (byte)(output[9] & 0b00001111);

             output[10] = tx[5];
             output[10]>>= 4;

             output[11] = tx[5];
             output[11] = (byte)(output[11] & 0b00001111);             

             output[12] = tx[6];
             output[12]>>= 4;

             output[13] = tx[6];
             output[13] = (byte)(output[13] & 0b00001111);                   
             
             output[14] = tx[7];
             output[14] >>= 4;

             output[15] = tx[7];
             output[15] = (byte)(output[15] & 0b00001111);

             output[16] = tx[8];
             output[16] >>= 4;

             output[17] = tx[8];
             output[17] = (byte)(output[17] & 0b00001111);

             // layer2.sendbytearray never fills tx[9], so from that path output[18] is 0x20 and
             // output[19] is 0.
             output[18] = tx[9];
             output[18] >>= 4;
             output[18] = (byte)(output[18] | 0b00100000);

             output[19] = tx[9];
             output[19] = (byte)(output[19] & 0b00001111);


            comport.Write(output,0,20);
        }

        /// <summary>
        /// WriteLine adds the port's NewLine, "\n" by default.
        /// </summary>
        public void sendstring(string line)
        {
            comport.WriteLine(line);
        }
        /// <summary>
        /// Reads up to 20 chars decoded with the port's encoding and may return fewer. It throws
        /// TimeoutException when nothing arrives within the 200 ms ReadTimeout.
        /// </summary>
        public char[] getreceivedbytearray()
        {
            char[] temp = new char[20];
            comport.Read(temp, 0, 20);
            return temp;
        }

    }
}
