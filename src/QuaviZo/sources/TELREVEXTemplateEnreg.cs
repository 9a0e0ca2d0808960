using System.ComponentModel;

namespace QuaviZo.sources
{
    public class TELREVEXTemplateEnreg : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no listener attached, nothing is raised. The fields are plain fields, so assigning
        /// one raises no event; code that changes a value must call this itself.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public string source;
        public string content;
        public string contentHTML; // En HTML
        public string contentCustom; // Modele de format TELREVEX
        public string contentText; // Uniquement le texte sans les mises en forme

        // Variable de la template  du programme en cours
        public int var1;
        public int var2;
        public int var3;
        public int var4;
        public int var5;
        public int var6;
        public int var7;
        public int var8;
        public int var9;
        public string vars1;
        public string vars2;
        public string vars3;
        public string vars4;
        public string vars5;
        public string vars6;
        public string vars7;
        public string vars8;
        public string vars9;

        // Modification du layout
        public bool modified;
        public int modDx; // modification en x due à pad ou à DF4
        public int modDy; // modification en y due à pad ou à DF4
        public int modTx; // modification en x due à mtop ou à DF4
        public int modTy; // modification en y due à mtop ou à DF4

        /// <summary>
        /// Every field set here starts as an empty string or zero, and the layout starts
        /// unmodified.
        /// </summary>
        public TELREVEXTemplateEnreg()
        {
            source = "";
            content = "";
            contentHTML = "";
            contentCustom = "";
            contentText = "";
            vars1 = "";
            var1 = 0;
            vars2 = "";
            var2 = 0;
            vars3 = "";
            var3 = 0;
            vars4 = "";
            var4 = 0;
            vars5 = "";
            var5 = 0;

            modified = false;
            modDx = 0;
            modDy = 0;
            modTx = 0;
            modTy = 0;
        }

        /// <summary>
        /// Returns a new record with the source, all content forms and the 18 template values. The
        /// layout fields are not copied, so the copy starts with modified false and zero offsets.
        /// Sharing the string references is enough because strings are immutable.
        /// </summary>
        public TELREVEXTemplateEnreg copie()
        {
            TELREVEXTemplateEnreg copy = new TELREVEXTemplateEnreg();

            copy.source = source;
            copy.content = content;
            copy.contentText = contentText;
            copy.contentHTML = contentHTML;
            copy.contentCustom = contentCustom;
            copy.var1 = var1;
            copy.var2 = var2;
            copy.var3 = var3;
            copy.var4 = var4;
            copy.var5 = var5;
            copy.var6 = var6;
            copy.var7 = var7;
            copy.var8 = var8;
            copy.var9 = var9;
            copy.vars1 = vars1;
            copy.vars2 = vars2;
            copy.vars3 = vars3;
            copy.vars4 = vars4;
            copy.vars5 = vars5;
            copy.vars6 = vars6;
            copy.vars7 = vars7;
            copy.vars8 = vars8;
            copy.vars9 = vars9;

            return (copy);
        }
    }
}
