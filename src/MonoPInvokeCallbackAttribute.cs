using System;

// Attribute used to annotate methods passed across to native code. This is required for IL2CPP on iOS to ensure that all
// code exists ahead of time for native code to call on. Methods with this attribute will also have their parameters and
// return types ensured to be marshalling friendly
public sealed class MonoPInvokeCallbackAttribute : Attribute
{
  /// <summary>
  /// The type argument is not stored; the attribute works only as a marker.
  /// </summary>
  public MonoPInvokeCallbackAttribute(Type type)
  {
  }
}
