namespace GaltaVia
{
    /// <summary>
    /// One scale model (Model.CL5000 and the others): kind, model code, nation, name, version and ingredient chunk size.
    /// </summary>
    public interface IScale
    {
        int GetKind();
        CodeValue GetModel();
        int GetNation();
        string GetName();
        string GetVersion();
        int GetIngredientSendSize();
    }
}
