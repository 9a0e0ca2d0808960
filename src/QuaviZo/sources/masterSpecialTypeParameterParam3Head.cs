using System;
using System.Collections.Generic;

namespace QuaviZo.sources
{
    /// <summary>
    /// The JSON kept (base64) in slot 3 of a database's specialTypeParameter: the devices of the
    /// rows, in row order.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class masterSpecialTypeParameterParam3Head
    {
        public List<masterSpecialTypeParameterParam3> devices = new List<masterSpecialTypeParameterParam3>();
    }

    [System.Reflection.Obfuscation(Exclude = true)]
    public class masterSpecialTypeParameterParam3
    {
        public string deviceId = "";
        public string deviceName = "";
    }
}
