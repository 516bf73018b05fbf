/*
 * Shows a hand sprite that moves back and forth between two points to demonstrate a tap or a
 * swipe. CreatePointer builds the pointer and Load stores the points, which RunTap and RunSwipe
 * then animate forever, shifted by a fixed hand delta and drawn at z -15.
 */
using Alpha;
using UnityEngine;

class HandPointer : UnityObject
{
    private KSprite _sprite;
    private Vector3 _startPoint,_endPoint;
    /// <summary>
    /// Added to both points in RunTap and RunSwipe.
    /// </summary>
    private Vector3 _handDelta = new Vector3(15f, -64f, 0f); 

    public static HandPointer CreatePointer(Vector3 startPoint, Vector3 endPoint)
    {
        HandPointer pointer = new GameObject("handPointer").AddComponent<HandPointer>();
        pointer.Load(startPoint, endPoint);
        return pointer;
    }

    public void Load(Vector3 startPoint, Vector3 endPoint)
    {
        _sprite = new GameObject("hand").AddComponent<KSprite>();
        _sprite.Load("Atlases/UI Data/UI", "hand");
        _sprite.transform.parent = transform;
        _sprite.Position = new Vector3(0, 0, -0.1f);

        _startPoint = startPoint;
        _endPoint = endPoint;
    }

    /// <summary>
    /// Moves to the end point, waits, moves back, waits, and repeats.
    /// </summary>
    public void RunTap(float timeTo = 0.8f, float timeFrom = 0.9f, float delay = 0.1f)
    {
        Vector3 frompos = new Vector3(_startPoint.x, _startPoint.y, -15f) + _handDelta;
        Vector3 topos = new Vector3(_endPoint.x, _endPoint.y, -15f) + _handDelta;
        Position = frompos;
        RunAction(new ActionRepeatForever(
            new ActionSequence(
                new ActionPositionTo(topos, timeTo),
                new ActionDelay(delay),
                new ActionPositionTo(frompos, timeFrom),
                new ActionDelay(delay))));
    }

    /// <summary>
    /// After reaching the end point it fades out over half of timeFrom, jumps back during delay
    /// while hidden and fades in over the other half; with the defaults each fade takes 0.45 s.
    /// </summary>
    public void RunSwipe(float timeTo = 0.8f, float timeFrom = 0.9f, float delay = 0.1f)
    {
        Vector3 frompos = new Vector3(_startPoint.x, _startPoint.y, -15f) + _handDelta;
        Vector3 topos = new Vector3(_endPoint.x, _endPoint.y, -15f) + _handDelta;
        Position = frompos;
        RunAction(new ActionRepeatForever(
            new ActionSequence(
                new ActionPositionTo(topos, timeTo),
                new ActionOpacityTo(0f, timeFrom/2f),
                new ActionPositionTo(frompos, delay),
                new ActionOpacityTo(1f, timeFrom/2f),  
                new ActionDelay(delay))));
    }

    /// <summary>
    /// Passes the color on to the hand sprite once one has been loaded.
    /// </summary>
    public override Color Color
    {
        get { return base.Color; }
        set
        {
            base.Color = value;
            if (_sprite) _sprite.Color = value;
        }
    }
}
