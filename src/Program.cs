/*
 * Runs a bellows pump through a fixed number of cycles by sending text commands over a serial port
 * and switching a digital output that drives a valve. Main opens the port, stops the motor and
 * closes the valve. In each cycle it closes the valve and sends a positive jog speed, waits, then
 * opens the valve and sends the negated speed and waits. The speed string is computed once in Main
 * and shared through a static field, so it must be set before either bellows method runs. Every
 * command goes through writeElmo, which needs the port already open.
 */
using System;
using System.Threading;
using System.IO.Ports;
using Microsoft.SPOT;
using Microsoft.SPOT.Hardware;
using System.Text;


namespace CyclePump
{
    public class Program
    {

        public static String speedCPSstring;
        static OutputPort valvePort;

        /// <summary>
        /// Opened at the start of Main and closed at its end; every command write depends on it
        /// being open in between.
        /// </summary>
        static SerialPort terminalPort = new SerialPort("COM3", 19200, Parity.None, 8, StopBits.One);


        public static void Main()
        {

            Debug.Print("\r\nStarting Program\r\n");
    
            terminalPort.ReadTimeout = 2000;
            terminalPort.Open();
            terminalPort.DiscardInBuffer();
            terminalPort.DiscardOutBuffer();
            // Comes after Open because writeElmo writes straight to the port, and it halts any
            // motion left from an earlier run.
            stopElmo();


            // Starting the output high puts the valve in its closed state from the outset,
            // matching closeValve.
            valvePort = new OutputPort((Cpu.Pin)70, true);
            closeValve();


            SPI.Configuration SPIparam = new SPI.Configuration(SPI_CS_pin: Cpu.Pin.GPIO_Pin1, SPI_CS_Active_State: false,
                                                SPI_CS_Setup_Time: 0, SPI_CS_Hold_Time: 0,
                                                SPI_Mode: true, SPI_MSB_First: false, SPI_Data_Rate: 1000,
                                                SPI_Module: SPI.SPI_module.SPI2);
            SPI UpdateSPI = new SPI(SPIparam);

            TimeSpan timeoutswitchtime = new TimeSpan(0,0,0,10);

            int extendTime = 50000;
            int retractTime = 50000;
            int j;
            int cycleCounter = 0;
            int nCycles = 5;
            int speedRPM = 500;

            // Integer arithmetic: 500 * 2000 / 60 = 1000000 / 60 = 16666, with the fraction
            // dropped.
            int speedCPS = speedRPM * 2000 / 60;
            speedCPSstring = speedCPS.ToString();
            Debug.Print("Speed (RPM) = " + speedRPM.ToString());
            Debug.Print("Speed (CPS) = " + speedCPS.ToString());
            Debug.Print("Speed string = " + speedCPSstring);

            for (j = 0; j < nCycles; j++)
            {

                cycleCounter = j + 1;
                Debug.Print("Cycle number " + cycleCounter.ToString() + " of " + nCycles.ToString());

                closeValve();
                extendBellows();
                Debug.Print("Extending bellows, valve should be closed");
                Thread.Sleep(extendTime);
                openValve();
                retractBellows();
                Debug.Print("Retractinng bellows, valve should be open");
                Thread.Sleep(retractTime);
                closeValve();



            }
            closeValve();

            stopElmo();
            Thread.Sleep(3000);

            terminalPort.Close();


        }


        public static void extendBellows()
        {
            string cmd;


            // Motion is switched off and the mode set, then motion is switched back on before the
            // jog speed and begin commands.
            cmd = "MO=0;" + "UM=2;" + "MO=1;" + "JV=" + speedCPSstring + ";" + "BG;";

            writeElmo(cmd);

        }


        public static void retractBellows()
        {

            string cmd;

            // Same sequence as extendBellows but with a minus sign written before the speed text,
            // so retraction runs opposite to extension only while speedCPSstring holds a
            // non-negative number.
            cmd = "MO=0;" + "UM=2;" + "MO=1;" + "JV=-" + speedCPSstring + ";" + "BG;";

            writeElmo(cmd);
        }

        public static void stopElmo()
        {
            string cmd;
            // The speed is zeroed and applied before stopping and switching motion off.
            cmd = "MO=1;" + "JV=0;" + "BG;" + "ST;" + "MO=0;";
            writeElmo(cmd);
        }




        public static void writeElmo(string inString)
        {
            // Commands are encoded as UTF-8 and written in one call, with no terminator added
            // beyond the semicolons in the text.
            byte[] data = Encoding.UTF8.GetBytes(inString);
            terminalPort.Write(data, 0, data.Length);

        }


        public static void openValve()
        {
            // A low output opens the valve and a high output closes it.
            valvePort.Write(false);
        }

        public static void closeValve()
        {
            valvePort.Write(true);
        }

    }
}
