using System;
using IronPython.Runtime;

namespace masteremulator
{
    /// <summary>
    /// The members for local services, pipes and data, and for security and bonding: MasterEmulator binds
    /// them all, but they are not there yet.
    /// </summary>
    public partial class MasterAPI
    {
        private const string NoPipes = "Local services and pipes are not there yet.";
        private const string NoSecurity = "Security and bonding are not there yet.";

        #region Local services and pipes
        /// <param name="serviceUuid">An Obnodor.BtUuid.</param>
        public void SetupAddService(object serviceUuid, int pipeStore, int handleHint = -1)
        {
            throw new NotImplementedException(NoPipes);
        }

        public void SetupAddCharacteristicDefinition(object characteristicUuid, int maxDataLength, byte[] data)
        {
            throw new NotImplementedException(NoPipes);
        }

        public void SetupAddCharacteristicDescriptor(object descriptorUuid, int maxDataLength, byte[] data)
        {
            throw new NotImplementedException(NoPipes);
        }

        public int SetupAssignPipe(int pipeType)
        {
            throw new NotImplementedException(NoPipes);
        }

        public bool DiscoverPipes()
        {
            throw new NotImplementedException(NoPipes);
        }

        public PythonDictionary DiscoverServices()
        {
            throw new NotImplementedException(NoPipes);
        }

        public void EnableAllServices()
        {
            throw new NotImplementedException(NoPipes);
        }

        public void DisableAllServices()
        {
            throw new NotImplementedException(NoPipes);
        }

        public void OpenRemotePipe(int pipe)
        {
            throw new NotImplementedException(NoPipes);
        }

        public void CloseRemotePipe(int pipe)
        {
            throw new NotImplementedException(NoPipes);
        }

        public PythonList OpenAllRemotePipes()
        {
            throw new NotImplementedException(NoPipes);
        }

        public int GetCharacteristicProperties(int pipe)
        {
            throw new NotImplementedException(NoPipes);
        }

        public bool SendData(int pipe, byte[] data)
        {
            throw new NotImplementedException(NoPipes);
        }

        public void SetLocalData(int pipe, byte[] data)
        {
            throw new NotImplementedException(NoPipes);
        }

        public PythonList RequestData(int pipe)
        {
            throw new NotImplementedException(NoPipes);
        }

        public PythonList RequestLongData(int pipe)
        {
            throw new NotImplementedException(NoPipes);
        }

        public void SendDataAck(int pipe)
        {
            throw new NotImplementedException(NoPipes);
        }

        public void SendDataNack(int pipe, int errorCode)
        {
            throw new NotImplementedException(NoPipes);
        }

        public void SendHciAclData(byte[] data, int length)
        {
            throw new NotImplementedException(NoPipes);
        }
        #endregion

        #region Security and bonding
        public bool Bond(PythonDictionary securityParameters)
        {
            throw new NotImplementedException(NoSecurity);
        }

        public bool RefreshKeys()
        {
            throw new NotImplementedException(NoSecurity);
        }

        public bool IsEncryptionOngoing()
        {
            throw new NotImplementedException(NoSecurity);
        }

        public bool IsLinkEncrypted()
        {
            throw new NotImplementedException(NoSecurity);
        }

        public void DeleteBondInfo()
        {
            throw new NotImplementedException(NoSecurity);
        }

        public string GetBondInfo()
        {
            throw new NotImplementedException(NoSecurity);
        }

        public void RestoreBondInfo(string bondInformation)
        {
            throw new NotImplementedException(NoSecurity);
        }
        #endregion
    }
}
