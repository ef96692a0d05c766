namespace DorneRix.DynamicProcessing
{
    /// <summary>
    /// A method that can return any object type to be used as input.
    /// </summary>
    /// <param name="arguments">Optional arguments for the callback.</param>
    /// <returns>The input object.</returns>
    public delegate object GetInputDelegate(object arguments);

    /// <summary>
    /// A method that returns the reference to the GetInputCallback method because serialization does not support 
    /// serializing method or delegate references to other methods.
    /// </summary>
    /// <param name="id">The id of the GetInput callback.</param>
    /// <returns>The GetInput callback for the id.</returns>
    public delegate GetInputDelegate GetRefToGetInputCallbackDelegate(string id);
}
