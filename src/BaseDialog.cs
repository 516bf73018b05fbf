/*
 * Builds the standard dialog layout: a content StackPanel, a title text, a background rectangle
 * sized to fit both, and a close button in the background's top-right corner. Preload must run
 * before Load, because Load reads panel.Size to size the background and then reparents the panel
 * onto it. The title, panel and close button are all children of the background, so they move with
 * it. Pressing the close button invokes OnCloseHandler with Cancel.
 */
using UnityEngine;
using Alpha;

public abstract class BaseDialog : BaseAnimationDialog
{
	protected readonly Vector2 BUTTON_SIZE = new Vector2(494, 120);
	protected readonly Vector2 SMALL_BUTTON_SIZE = new Vector2(232, 110);
	protected readonly float DIALOG_WIDTH = 544;

	protected StackPanel panel;
	protected KSpriteButton closeButton;
	protected KSlicedSprite bkg;

	protected KText title;
	public int VerticalMargin = 100;

	protected void Preload()
	{
		panel = new GameObject("Content").AddComponent<StackPanel>();
		panel.Layer = LAYER;
		panel.Offset = 25;
		panel.Load();
	}

	protected virtual  void Load(Color bgColor, string titleText)
	{
		base.Load();
		gameObject.layer = LAYER;

		title = new GameObject("_title").AddComponent<KText>();
		title.FontPath = "Fonts/Nunito-Regular";
		title.FontSize = 50;
		title.Text = titleText;
		title.SpacingY = 25;
		title.Color = Color.black;
		title.Load();
		title.Layer = LAYER;

		Vector2 bgSize = panel.Size;
		bgSize.x = DIALOG_WIDTH;
		// Width is fixed at DIALOG_WIDTH and height is content + title + VerticalMargin; e.g.
		// panel 300 and title 60 with margin 100 give 544 x 460.
		bgSize.y = bgSize.y + title.Size.y + VerticalMargin;

		CreateBkg(bgSize, bgColor);

		
		title.transform.parent = bkg.transform;
		// Places the title near the top edge: with a 460-high background and a 60-high title, y =
		// (460 - 60) / 2 - 30 = 170.
		title.Position = new Vector3(0, (bkg.Size.y - title.Size.y) * 0.5f - 30, -15);


		panel.transform.parent = bkg.transform;
		// Shifts the content down by the title height so it sits below the title.
		panel.transform.localPosition = new Vector3(0, - title.Size.y, -0.1f);
	}

	private void CreateBkg(Vector2 bgSize, Color bgColor)
	{
		bkg = new GameObject("_bkg").AddComponent<KSlicedSprite> ();
		bkg.Load ("Atlases/UI Data/UI", "Rect");
		bkg.Color = bgColor;
		bkg.Size = bgSize;
		bkg.transform.parent = transform;
		bkg.Position = new Vector3(0, 0, -11);
		bkg.Layer = LAYER;


		closeButton = new GameObject("closeBtn").AddComponent<KSpriteButton>();
		closeButton.NormalSpritePath = "cross";
		closeButton.CollectionPath = "Atlases/UI Data/UI";
		closeButton.Load();
		closeButton.Layer = LAYER;
		closeButton.transform.parent = bkg.transform;
		
		closeButton.OnPressed+= (sender, e) => 
		{
			OnCloseHandler(DialogResult.Cancel);
		};
		
		// Insets the button from the top-right corner by one button width horizontally and 1.3
		// button heights vertically.
		closeButton.Position = new Vector3(bkg.Size.x/2f - closeButton.Size.x, bkg.Size.y/2f - closeButton.Size.y * 1.3f, -1);
	}
}
