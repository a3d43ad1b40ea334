namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// A category picture: a Plu_image kept in the scale's /category_image folder.
    /// </summary>
    public class CategoryImage : Plu_image
    {
    }
}
