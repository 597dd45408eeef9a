using UnityEngine;

public struct SSH_IntVector2
{
    public int width;
    public int height;

    public SSH_IntVector2 (int w, int h)
    {
        this.width = w;
        this.height = h;
    }
};

#if UNITY_ANDROID && !UNITY_EDITOR
public sealed class MonoPInvokeCallbackAttribute : System.Attribute
{
    public MonoPInvokeCallbackAttribute (System.Type type)
    {}
};
#endif
