/*
 * Shows dialogs one at a time as children of a modal camera object. Normal dialogs wait in a FIFO
 * queue; ShowDialogImmediate hides the current dialog and pushes it and then the new dialog onto a
 * stack, so the new one shows first and the hidden one returns after it closes. ShowNext takes
 * from the stack first, activates the camera, moves its touch layer to index 0 and registers the
 * dialog with BackButtonHelper. When both pools are empty it turns the camera off and gives touch
 * back to the scene. Closing dialogs call ShowNext from Dialog.PostAnimateOut.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TouchScript;
using TouchScript.Layers;
using Alpha;

public class DialogsPool
{
	private Queue<Dialog> _basePool = new Queue<Dialog>();
	private Stack<Dialog> _priorityPool = new Stack<Dialog>();

	private GameObject _camera;

	private Dialog _current;

	private CameraLayer2D _cameraLayer;

	public DialogsPool ()
	{
		// The camera stays inactive until a dialog is shown; its CameraLayer2D is added to the
		// touch manager at index 0.
		_camera = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/modalCamera")) as GameObject;
		_camera.transform.position = Help.ScreenCenter;
		_camera.SetActive(false);

		var collider = _camera.AddComponent<BoxCollider2D>();
		collider.size = Help.TargetScreenSize;

		this._cameraLayer = _camera.GetComponent<CameraLayer2D>();
		TouchManager.Instance.AddLayer(_cameraLayer, 0);
	}

	public bool IsBackAction
	{
		// Dialog.OnClosing reads this to choose the fast slide-out while stacked dialogs are
		// waiting.
		get{return _priorityPool.Count > 0;}
	}

	public int Length
	{
		get
		{
			// Counts queued dialogs only; Count includes the stack as well.
			return _basePool.Count;
		}
	}

	/// <summary>
	/// Shows the dialog in base pool.
	/// </summary>
	/// <param name="dialog">Dialog.</param>
	public void ShowDialog(Dialog dialog)
	{
		SoundManager.Instance.PlaySfx("Audio/Sfx/ui_window_in", false);
		_basePool.Enqueue(dialog);

		// Queued dialogs stay hidden until ShowNext makes them visible.
		dialog.Visible = false;

		dialog.transform.parent = _camera.transform;

		// Shown at once only when nothing is on screen; otherwise it waits in the queue.
		if(_current == null)
			ShowNext(false);
	}

	/// <summary>
	/// Brings up a hightPriorityPool DIalog
	/// </summary>
	/// <param name="dialog">Dialog.</param>
	public void ShowDialogImmediate(Dialog dialog)
	{
		if(_current == null)
		{
			this.ShowDialog(dialog);
			return;
		}

		// The current dialog is pushed before the new one, so Pop returns the new dialog first and
		// the hidden one afterwards.
		_priorityPool.Push(_current);
		// Hide keeps the dialog alive and only makes it invisible, so it can be shown again from
		// the stack.
		_current.AnimateOut(Dialog.CloseBehavior.Hide);
		_current = null;

		_priorityPool.Push(dialog);
		dialog.Visible = false;

		dialog.transform.parent = _camera.transform;

		this.ShowNext();
	}
	
	public void ShowNext(bool fast = false)
	{
		if (_basePool.Count == 0 && _priorityPool.Count == 0)
		{
			_current = null;
			SceneController.Instance.TouchEnabled = true;
			_camera.SetActive(false);
			return;
		}

		SoundManager.Instance.Lowpass(true);
		SceneController.Instance.TouchEnabled = false;

		_camera.SetActive(true);
		int camIdx = TouchManager.Instance.Layers.IndexOf(_cameraLayer);
		// Moves the modal layer to index 0 when another layer was added ahead of it.
		if (camIdx > 0)
			TouchManager.Instance.ChangeLayerIndex(camIdx, 0);

		if(_priorityPool.Count > 0)
		{
			_current = _priorityPool.Pop();

			// Only stacked dialogs can animate in fast; queued dialogs always use the full
			// animation.
			if(fast)
				_current.FastAnimateIn();
			else
				_current.AnimateIn();
		}
		else
		{

			_current = _basePool.Dequeue();

			_current.AnimateIn();
		}

		BackButtonHelper.Instance.Add(_current);

		_current.Visible = true;
	}

	public int Count
	{
		get{return _basePool.Count + _priorityPool.Count;}
	}

	public Transform Root
	{
		get{return _camera.transform;}
	}
}
