using System;

// Interface used to identify a component that has a list of registered components
public interface IRegisteredComponent
{
    /// <summary>
    /// Returns the base type that registered components must derive from.
    /// </summary>
    Type GetRegisteredComponentBaseClassType();
}
