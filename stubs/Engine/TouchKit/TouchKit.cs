// Stand-in for the TouchKit gesture plug-in's registry; a gesture reaches only the recognizers added here.
using System.Collections.Generic;

public static class TouchKit
{
    private static readonly List<TKAbstractGestureRecognizer> recognizers = new List<TKAbstractGestureRecognizer>();
    public static IReadOnlyList<TKAbstractGestureRecognizer> Recognizers { get { return recognizers; } }

    public static void addGestureRecognizer(TKAbstractGestureRecognizer recognizer)
    {
        if (recognizer != null && !recognizers.Contains(recognizer)) recognizers.Add(recognizer);
    }

    public static void removeGestureRecognizer(TKAbstractGestureRecognizer recognizer)
    {
        recognizers.Remove(recognizer);
    }
}
