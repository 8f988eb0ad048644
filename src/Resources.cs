/*
 * Gives cached access to the assembly's embedded resources and looks up a string by its enum id
 * through ResourceUtility.
 */
using System;
using System.Reflection;
using System.Resources;
using Microsoft.SPOT;

namespace CyclePump
{
    internal class Resources
    {
        [Serializable()]
        internal enum StringResources : short
        {
            String1 = 1228,
        }

        static ResourceManager manager;
        internal static ResourceManager ResourceManager
        {
            get
            {
                // The manager is created on first access and the same instance is returned
                // afterward.
                if (manager == null)
                {
                    manager = new ResourceManager("CyclePump.Resources", typeof(Resources).Assembly);
                }
                return manager;
            }
        }

        internal static string GetString(StringResources id)
        {
           // The object found for the id is cast to string.
           return (string)ResourceUtility.GetObject(ResourceManager, id);
        }

    }
}
