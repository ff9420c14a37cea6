/*
 * Builds the Ceme game controller's model, then picks a SmartFox 1X or 2X network implementation
 * based on the type of the active connection info.
 */
using Valvanix.Controller.Games.Ceme.Model;
using Valvanix.Controller.Games.Ceme.Network;
using Valvanix.Controller.Games.Ceme.View;
using Valvanix.Manager;
using SmartFox;
using SmartFoxClientAPI.Data;
using UnityEngine;
using static Frameworks.Casino.DominoCard;

namespace Valvanix.Controller.Games.Ceme.Controller
{
	public partial class CemeGameController
	{
		public CemeGameNetworkInterface Network { get; private set; }
		public CemeGameModel Model { get; private set; }
		public CemeGameView View {get; private set;}
		public MonoBehaviour MonoBehaviour { get; private set;}
		public CemeGameController()
		{
			// The model is created before the network layer, and each receives this controller.
			Model = new CemeGameModel (this);

			SmartfoxConnectionInfo info = SmartfoxServerList.GetActiveConnectionInfo();

			// Any other info type, including null, falls through to the 2X network class.
			if(info is Smartfox1XConnectionInfo)
				Network = new CemeGameNetworkSFS1X(this);
			else 
				Network = new CemeGameNetworkSFS2X (this);
		}
	}
}
