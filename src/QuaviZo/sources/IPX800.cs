using System;

namespace QuaviZo.sources
{
    /// <summary>
    /// Relay board of a building (Batiment.IPX800s). The program reads no field of it from
    /// Param1, so metArgument has nothing to unpack.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class IPX800
    {
        public bool modifs = false;
        public void metArgument() { }
    }

    /// <summary>
    /// Sensor of a building (Batiment.capteurs); same shape as IPX800.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class capteur
    {
        public bool modifs = false;
        public void metArgument() { }
    }
}
