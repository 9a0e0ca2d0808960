using System;

namespace QuaviZo.sources
{
    /// <summary>
    /// The options of one user (table usersOptions): columns bufSX1..bufSX30 and bufVX1..bufVX30
    /// go to slots 0..29, plus the two memos. Same layout as the company options TVTOptionsEVW.
    /// </summary>
    [Serializable]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class TVTUserOptions
    {
        public int optionsNumber;
        public int[] bufVX = new int[30];
        public string[] bufSX = new string[30];
        public string bufMemo1 = "";
        public string bufMemo2 = "";

        public TVTUserOptions()
        {
            optionsNumber = 30;
            for (int i = 0; i < optionsNumber; i++)
            {
                bufSX[i] = "";
                bufVX[i] = 0;
            }
        }
    }
}
