namespace DorvoMex.Models
{
    /// <summary>Answer of PreparationApi/LoginS: the bearer token of the signed-in user.</summary>
    public class webApiToken
    {
        public string Token { get; set; }
    }
}
