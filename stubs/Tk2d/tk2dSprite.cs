// Stand-in for 2D Toolkit's tk2dSprite: a plain atlas sprite, sized by the atlas list.
public class tk2dSprite : tk2dBaseSprite
{
}
