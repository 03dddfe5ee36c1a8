// Stand-in for TouchKit's gesture recognizers: each fires only when its raise method (Tap, Pan, Pinch, Rotate, Swipe) is called while it is added to TouchKit.
using System;
using System.Linq;
using UnityEngine;

public enum TKGestureRecognizerState { Possible, RecognizedAndStillRecognizing, Recognized }

public abstract class TKAbstractGestureRecognizer
{
    public TKGestureRecognizerState state = TKGestureRecognizerState.Possible;
    private Vector2 location;

    public Vector2 touchLocation()
    {
        return location;
    }

    protected bool Begin(Vector2 at, TKGestureRecognizerState newState)
    {
        if (!TouchKit.Recognizers.Contains(this)) return false;
        location = at;
        state = newState;
        return true;
    }
}

public class TKTapRecognizer : TKAbstractGestureRecognizer
{
    public event Action<TKTapRecognizer> gestureRecognizedEvent;

    public void Tap(Vector2 at)
    {
        if (!Begin(at, TKGestureRecognizerState.Recognized)) return;
        gestureRecognizedEvent?.Invoke(this);
        state = TKGestureRecognizerState.Possible;
    }
}

public class TKSwipeRecognizer : TKAbstractGestureRecognizer
{
    public Vector2 startPoint;
    public Vector2 endPoint;
    public event Action<TKSwipeRecognizer> gestureRecognizedEvent;

    public void Swipe(Vector2 from, Vector2 to)
    {
        if (!Begin(to, TKGestureRecognizerState.Recognized)) return;
        startPoint = from;
        endPoint = to;
        gestureRecognizedEvent?.Invoke(this);
        state = TKGestureRecognizerState.Possible;
    }
}

public class TKPanRecognizer : TKAbstractGestureRecognizer
{
    /// <summary>
    /// Not checked here, so Pan fires whatever this is set to, while TouchKit recognizes only
    /// within its touch count.
    /// </summary>
    public int maximumNumberOfTouches = 2;
    public Vector2 deltaTranslation;
    public event Action<TKPanRecognizer> gestureRecognizedEvent;

    /// <summary>
    /// minPanDistance is ignored, so any Pan call is recognized at once, while TouchKit waits until
    /// the touch has moved that far.
    /// </summary>
    public TKPanRecognizer(float minPanDistance = 0.5f)
    {
    }

    public void Pan(Vector2 at, Vector2 delta)
    {
        if (!Begin(at, TKGestureRecognizerState.RecognizedAndStillRecognizing)) return;
        deltaTranslation = delta;
        gestureRecognizedEvent?.Invoke(this);
    }
}

public class TKPinchRecognizer : TKAbstractGestureRecognizer
{
    /// <summary>
    /// Never read here, so a Pinch of any size is recognized, while TouchKit first requires this
    /// much scale change.
    /// </summary>
    public float minimumScaleDistanceToRecognize;
    public float deltaScale;
    public event Action<TKPinchRecognizer> gestureRecognizedEvent;
    public event Action<TKPinchRecognizer> gestureCompleteEvent;

    public void Pinch(Vector2 at, float scaleChange)
    {
        if (!Begin(at, TKGestureRecognizerState.RecognizedAndStillRecognizing)) return;
        deltaScale = scaleChange;
        gestureRecognizedEvent?.Invoke(this);
    }

    public void EndPinch()
    {
        if (state != TKGestureRecognizerState.RecognizedAndStillRecognizing) return;
        state = TKGestureRecognizerState.Possible;
        gestureCompleteEvent?.Invoke(this);
    }
}

public class TKRotationRecognizer : TKAbstractGestureRecognizer
{
    public float deltaRotation;
    public event Action<TKRotationRecognizer> gestureRecognizedEvent;
    public event Action<TKRotationRecognizer> gestureCompleteEvent;

    public void Rotate(Vector2 at, float angleChange)
    {
        if (!Begin(at, TKGestureRecognizerState.RecognizedAndStillRecognizing)) return;
        deltaRotation = angleChange;
        gestureRecognizedEvent?.Invoke(this);
    }

    public void EndRotation()
    {
        if (state != TKGestureRecognizerState.RecognizedAndStillRecognizing) return;
        state = TKGestureRecognizerState.Possible;
        gestureCompleteEvent?.Invoke(this);
    }
}
