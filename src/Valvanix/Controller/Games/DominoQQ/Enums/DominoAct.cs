// Own enum: the acts a DominoQQ seat shows (the server's actName of g_act: "ante", "blind").
namespace Valvanix.Controller.Games.DominoQQ.Enums
{
    public enum DominoAct
    {
        Ante,
        Blind
    }
}
