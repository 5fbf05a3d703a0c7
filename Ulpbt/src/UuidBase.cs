/*
 * Holds a named UUID base string.
 */
namespace Ulpbt
{
    #region UuidBase
    public class UuidBase
    {
        #region Properties
        public string Name { get; set; }
        public string Value { get; set; }
        #endregion

        #region Overrides

        public override string ToString()
        {
            // Shows only Name; a null Name gives an empty string.
            return string.Format("{0}", this.Name);
        }
        #endregion
    }
    #endregion
}
