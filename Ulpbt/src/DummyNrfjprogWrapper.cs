/*
 * Stands in for the NrfjprogWrapper base without touching any programmer hardware: every override
 * is a no-op, so opening, selecting an emulator, resetting, halting and running all return at once
 * without error.
 */
using System.Collections.Generic;
using Ulpbt;
using Tellalor;

namespace Ulpbt
{
    public class DummyNrfjprogWrapper : NrfjprogWrapper
    {
        #region Methods

        protected override void Initialize()
        {
            
        }

        public override void OpenDll(string path)
        {
            
        }

        public override void OpenNrfjprogDll()
        {
            
        }

        public override void CloseNrfjprogDll()
        {
            
        }

        /// <summary>
        /// Returns a fresh empty list, so callers see no attached emulators and any loop over
        /// serial numbers does nothing.
        /// </summary>
        public override ICollection<uint> EnumUsbEmuSerialNumbers()
        {
            return new List<uint>();
        }

        public override void CloseDll()
        {
            
        }

        public override void SelectEmu(uint serial)
        {
            
        }

        public override void PinReset()
        {
            
        }

        public override void Halt()
        {
            
        }

        public override void Go()
        {
            
        }

        #endregion
    }
}
