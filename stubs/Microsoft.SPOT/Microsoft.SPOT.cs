// Stand-in for the board's .NET Micro Framework runtime: only the members that CyclePump calls.
// Debug and the valve's output pin write to the console; SPI sends nothing.
using System;
using System.Resources;

namespace Microsoft.SPOT
{
    public static class Debug
    {
        public static void Print(string text)
        {
            Console.WriteLine(text);
        }
    }

    public static class ResourceUtility
    {
        public static object GetObject(ResourceManager rm, Enum id)
        {
            return rm.GetObject(id.ToString());
        }
    }
}

namespace Microsoft.SPOT.Hardware
{
    public static class Cpu
    {
        public enum Pin
        {
            GPIO_Pin1 = 1,
        }
    }

    public class OutputPort
    {
        readonly Cpu.Pin pin;

        public OutputPort(Cpu.Pin portId, bool initialState)
        {
            pin = portId;
            Write(initialState);
        }

        public void Write(bool state)
        {
            Console.WriteLine("pin " + (int)pin + (state ? " high" : " low"));
        }
    }

    public class SPI
    {
        public enum SPI_module
        {
            SPI2,
        }

        public class Configuration
        {
            /// <summary>
            /// Every argument is ignored in this stub, whereas the Micro Framework class keeps them
            /// in its fields for SPI to use.
            /// </summary>
            public Configuration(Cpu.Pin SPI_CS_pin, bool SPI_CS_Active_State, uint SPI_CS_Setup_Time, uint SPI_CS_Hold_Time,
                                 bool SPI_Mode, bool SPI_MSB_First, uint SPI_Data_Rate, SPI_module SPI_Module)
            {
            }
        }

        public SPI(Configuration config)
        {
        }
    }
}
