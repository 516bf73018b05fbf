/*
 * A base modal dialog that tracks whether it is opening or closing and drives its lifecycle
 * through the scene's DialogsPool. Awake adds OnClosing to OnCloseHandler, so invoking the handler
 * from a button, InvokeClosing or the back button marks the dialog closing and disables scene
 * touch. It then chooses FastAnimateOut when the pool has a priority stack and AnimateOut
 * otherwise. The animate methods here finish at once; subclasses override them and call these
 * versions when their own animation ends. PostAnimateOut then hides the dialog, shows the next
 * one, or runs CallBack, shows the next one and destroys this one.
 */
using System;
using UnityEngine;
using Alpha;
using Action = System.Action;

public delegate void DialogHandler(DialogResult result);

public class Dialog : KGUI, IBackCatcher
{	
	public enum CloseBehavior
	{
		Destroy = 0,
		Hide = 1,
		JustShowNext = 2
	}

	/// <summary>
	/// Layer Camera for Dialogs
	/// </summary>
	public const int LAYER = 8;
	/// <summary>
	/// Top order. Dialogs need to be in the top menu. This constant makes sure the dialogs will be in tpo.
	/// </summary>
	public const int ORDER = 1;
	
	protected bool isClosing = false;
	protected bool isOpening = true;
	
	public DialogResult DefaultCloseAnswer = DialogResult.Cancel;

	
	protected virtual void Awake()
	{
		// Subclasses that override Awake need to call this base version, or closing through the
		// handler will not run OnClosing.
		OnCloseHandler += OnClosing;
	}
	
	public DialogHandler OnCloseHandler
	{
		get;
		set;
	}

	public Action CallBack
	{
		get;
		set;
	}


	protected virtual void OnClosing(DialogResult result)
	{
		isClosing = true;
		SceneController.Instance.TouchEnabled = false;
		SoundManager.Instance.Lowpass(false);
		if(SceneController.Instance.DialogsPool.IsBackAction)
			FastAnimateOut();
		else
			AnimateOut();
	}

	public virtual void AnimateIn()
	{
		PostAnimateIn();
	}

	public virtual void FastAnimateIn()
	{
		PostAnimateIn();
	}

	private void PostAnimateIn ()
	{
		// Ending the opening phase enables the back button action and gives touch back to the
		// scene.
		isOpening = false;
		SceneController.Instance.TouchEnabled = true;
	}

	public virtual void AnimateOut(CloseBehavior afterClose = CloseBehavior.Destroy) 
	{
		PostAnimateOut(afterClose);
	}

	public virtual void FastAnimateOut(CloseBehavior afterClose = CloseBehavior.Destroy) 
	{
	    PostAnimateOut(afterClose);
	}

	private void PostAnimateOut(CloseBehavior afterClose = CloseBehavior.Destroy)
	{
		switch (afterClose)
		{
			case CloseBehavior.Hide:
				Visible = false;
				break;
			case CloseBehavior.JustShowNext:
				// Frees the back-button slot and shows the next dialog fast, without destroying
				// this one.
				BackButtonHelper.Instance.Free(this);			
				SceneController.Instance.DialogsPool.ShowNext(true);
				break;		
			case CloseBehavior.Destroy:
				BackButtonHelper.Instance.Free(this);
				// CallBack runs before the next dialog is shown and before this object is
				// destroyed.
				if(CallBack != null) CallBack();
				SceneController.Instance.DialogsPool.ShowNext();
				Destroy(gameObject);
				break;
		}
	}

	public void InvokeClosing(DialogResult res)
	{
		//an action is received
		OnCloseHandler(res);
	}

	
	public virtual Action OnBackButtonPressed 
	{
		get 
		{
			// Gives no action while an open or close animation is running; otherwise the action
			// closes with DefaultCloseAnswer.
			if (isClosing || isOpening) return null;
			return () => OnCloseHandler(DefaultCloseAnswer);
		}
	}

}
