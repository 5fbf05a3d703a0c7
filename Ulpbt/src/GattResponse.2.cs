namespace Ulpbt
{
    /// <summary>
    /// A delegate to handle a callback for the GattEngine. 
    /// </summary>
    /// <param name="data"></param>
    /// <param name="responseCategory"></param>
    public delegate void GattResponseDelegate(object data, GattResponse.ResponseCategory responseCategory);

}
