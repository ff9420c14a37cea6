// Own model contract of the lobby data models: a name and a parse from a key/value map.
using System.Collections.Generic;

namespace CodeLib.Controller.Lobby.Model
{
    public interface IModel
    {
        string GetModelName();
        IModel Parse(Dictionary<string, object> _parseData);
    }
}
