/*
 * Slides a dialog in from the left edge with an elastic ease while fading in a full-screen dim
 * rectangle behind it, and slides it back out to the left while fading out and destroying that
 * rectangle. The rectangle is created on first use by the Shadow property and kept in _back. Three
 * of the overrides run the matching base Dialog method only when the slide ends, through an
 * ActionCallFunc placed last in an ActionSequence. FastAnimateOut instead calls the base at once
 * with JustShowNext and destroys its own GameObject after the slide.
 */
using UnityEngine;
using Alpha;

public class BaseAnimationDialog : Dialog 
{
	protected KSlicedSprite _back;
	protected float _animationTime = 0.5f;
	protected Color _shadowColor = Palette.Shadow;

	private KSlicedSprite Shadow
	{
		get
		{
			// The rectangle is built on first access only, and the later calls reuse it through
			// _back.
			if(_back == null)
			{
				
				_back = new GameObject("back").AddComponent<KSlicedSprite> ();
				_back.Load ("Atlases/UI Data/UI", "Rect");
				_back.Color = _shadowColor;
				// Sized to the camera's screen extents and centered, so it covers the whole view
				// behind the dialog.
				_back.Size = SceneController.Instance.tk2dCamera.ScreenExtents.size;
				_back.Layer = LAYER;
				_back.Position = Help.ScreenCenter;
			}
			return _back;
		}
	}

	public override void AnimateIn ()
	{
		Help.IsPaused = true;
		// Starting from alpha 0 lets the opacity tween to 0.45 play as a fade-in instead of a
		// jump.
		Color col = _shadowColor;
		col.a = 0;
		Shadow.Color = col;
		Shadow.RunAction(new ActionOpacityTo(0.45f, _animationTime));

		// Starts one target screen width to the left, so easing to the local origin slides it in
		// from off screen.
		transform.localPosition = new Vector3(Help.TargetScreenSize.x * -1, 0, 0);
		RunAction(new ActionSequence
		          	(
		          		new ActionEaseElasticOut(new ActionPositionTo(Vector3.zero, _animationTime), Mathf.PI / 4),
		                new ActionCallFunc(arg=>
			                                   {
		                      base.AnimateIn();       
			                                   })));
	}
		
	public override void FastAnimateIn ()
	{
		Help.IsPaused = true;
		Color col = _shadowColor;
		col.a = 0;
		Shadow.Color = col;
		Shadow.RunAction(new ActionOpacityTo(0.45f, _animationTime));

		transform.localPosition = new Vector3(Help.TargetScreenSize.x * -1, 0, 0);
		RunAction(new ActionSequence
		          (
		          new ActionEaseElasticOut(new ActionPositionTo(Vector3.zero, _animationTime), Mathf.PI / 4),
		          new ActionCallFunc(arg=>
		                             {
		            base.FastAnimateIn();
		        })));
	}

	public override void AnimateOut (Dialog.CloseBehavior afterClose = Dialog.CloseBehavior.Destroy)
	{
		SoundManager.Instance.PlaySfx("Audio/Sfx/ui_window_out", false);
		// Pause is lifted as soon as closing starts, not after the slide ends.
		Help.IsPaused = false;
		Shadow.RunAction(new ActionSequence
		                 (
						new ActionOpacityTo(0, 0.5f),
						new ActionDestroy(Shadow.gameObject)
						));

		RunAction(new ActionSequence
		          (
		          new ActionEaseElasticOut(new ActionPositionTo(new Vector3(-Help.TargetScreenSize.x, 0, 0), _animationTime), Mathf.PI / 4),
		          new ActionCallFunc(arg=>
		                             {
		            base.AnimateOut(afterClose);
		        })));
	}
		
	
	public override void FastAnimateOut (Dialog.CloseBehavior afterClose = Dialog.CloseBehavior.Destroy)
	{
		SoundManager.Instance.PlaySfx("Audio/Sfx/ui_window_out", false);
		// The next dialog is shown right away with JustShowNext while this one is still sliding
		// out, so this dialog must remove itself (see the final callback).
		base.FastAnimateOut(CloseBehavior.JustShowNext);
		Shadow.RunAction(new ActionSequence
		                 (
			new ActionOpacityTo(0, 0.5f),
			new ActionDestroy(Shadow.gameObject)
			));
		
		RunAction(new ActionSequence
		          (
			new ActionEaseElasticOut(new ActionPositionTo(new Vector3(-Help.TargetScreenSize.x, 0, 0), _animationTime), Mathf.PI / 4),
			new ActionCallFunc(arg=>
			                   {
				// JustShowNext does not destroy the dialog, so the object is destroyed here once
				// the slide-out ends.
				Destroy(this.gameObject);
			})));
	}
}
