/*
 * Handles the chat input box. When editing ends with non-empty text, the box is cleared, the
 * message goes to the controller's RequestSendChat, and the chat content panel is hidden.
 */
using System;
using CodeLib;
using Valvanix.Controller.Games.CemeKeliling.Controller;
using UnityEngine;
using UnityEngine.UI;

namespace Valvanix.Controller.Games.CemeKeliling.View {
public class KelilingChatView : UnityTransform
{
	public KelilingGameView View;

    public Transform panChatContent;
	public InputField inputChat;

	public KelilingGameController Controller { get { return this.View.Controller; } }

	public KelilingChatView(KelilingGameView view, Transform transform) : base(transform)
	{
		this.View = view;
	}

    public override void InitTrans(Transform transform)
    {
        base.InitTrans(transform);

        Frameworks.MVC.ViewSerializableContainer view = transform.GetComponent<Frameworks.MVC.ViewSerializableContainer>();
        
        this.panChatContent = view.GetItemComponent<Transform>("panChatContent");
		this.inputChat = view.GetItemComponent<InputField>("inputChat");

        // onEndEdit fires on focus loss as well as on submit, so OnSubmitChat ignores empty text
        // rather than sending blank messages.
        this.inputChat.onEndEdit.AddListener(this.OnSubmitChat);
    }

    /// <summary>
    /// Activates the content panel only when running inside the Unity editor; in a player build the
    /// panel stays hidden.
    /// </summary>
    void Show()
    {
        if (this.panChatContent != null)
        {
            this.panChatContent.gameObject.SetActive(Application.isEditor);
        }
    }

    /// <summary>
    /// The null check lets this run even if the container had no panChatContent item.
    /// </summary>
    void Hide()
    {
        if (this.panChatContent != null)
        {
            this.panChatContent.gameObject.SetActive(false);
        }
    }

	public void OnSubmitChat(string message)
	{
        if (String.IsNullOrEmpty(message))
            return;
        
		this.inputChat.text = string.Empty;
		this.Controller.RequestSendChat(message);
		this.Hide();
	}
}
}
