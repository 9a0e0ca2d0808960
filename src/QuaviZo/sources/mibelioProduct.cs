/*
 * A product record with id, name, description, image URL and two float prices; the constructor
 * sets every string to empty and every number to zero, so no property starts out null.
 */
namespace QuaviZo.sources
{
    [System.Reflection.ObfuscationAttribute(Exclude = true)]
    public class mibelioProduct
    {
        public int Id { get; set; }
        public string description { get; set; }
        public string imageURL { get; set; }
        public int idURL { get; set; }
        public string name { get; set; }
        public float prix1 { get; set; }
        public float prix2 { get; set; }

        public mibelioProduct()
        {
            Id = 0;
            imageURL = "";
            idURL = 0;
            name = "";
            description = "";
            prix1 = 0;
            prix2 = 0;
        }
    };
}
