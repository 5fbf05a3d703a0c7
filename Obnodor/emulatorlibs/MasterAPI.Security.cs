using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using hci_coder;
using IronPython.Runtime;
using Ulpbt;
using UlpbtUtils;

namespace masteremulator
{
    /// <summary>
    /// Security and bonding: LE legacy pairing through Ulpbt's SmpCentral, one per connection, and the bond
    /// store, the keys each bonded peer distributed (LTK, EDIV and Rand) by peer address.
    /// </summary>
    public partial class MasterAPI
    {
        /// <summary>
        /// How long pairing waits for the user's passkey or OOB key: SMP's transaction timeout.
        /// </summary>
        private const int KeyRequestTimeoutMs = 30000;

        private SmpCentral smp;
        private WbDeviceAddress ownAddress;
        private WbDeviceAddress peerAddress;
        private volatile bool encryptionOngoing;
        private volatile bool linkEncrypted;
        /// <summary>
        /// LTK (most significant octet first), EDIV and Rand by peer address.
        /// </summary>
        private readonly Dictionary<string, Tuple<byte[], ushort, ulong>> bonds = new Dictionary<string, Tuple<byte[], ushort, ulong>>();

        /// <summary>
        /// Starts pairing with the connected peer and returns at once: IsEncryptionOngoing holds until it ends,
        /// then IsLinkEncrypted tells whether it succeeded. A bonding pairing keeps the peer's keys in the bond
        /// store. A passkey or OOB key is asked for through PasskeyRequestEvent or OobKeyRequestEvent, and a
        /// passkey for the peer to type is shown through DisplayPasskeyEvent, all delivered by Run; with such
        /// a callback not set, GattResponse's own request events or PasskeyDisplay answer instead.
        /// </summary>
        /// <param name="securityParameters">IO (capabilities), OOB (1 available), MITM (1 wanted),
        /// BondingFlags (1 bond), minEncKeySize and maxEncKeySize.</param>
        /// <returns>True if pairing started; false when not connected or encryption is ongoing.</returns>
        public bool Bond(PythonDictionary securityParameters)
        {
            CheckOpen();
            if (!connected || encryptionOngoing)
            {
                return false;
            }
            var ioCapability = (SmpIoCapability)Convert.ToInt32(securityParameters["IO"]);
            bool oob = Convert.ToInt32(securityParameters["OOB"]) != 0;
            bool mitm = Convert.ToInt32(securityParameters["MITM"]) != 0;
            bool bond = (Convert.ToInt32(securityParameters["BondingFlags"]) & 1) != 0;
            SmpCentral pairing = smp;
            string peer = peerAddress.ToString();
            pairing.MinimumEncryptionKeySize = Convert.ToByte(securityParameters["minEncKeySize"]);
            pairing.MaximumEncryptionKeySize = Convert.ToByte(securityParameters["maxEncKeySize"]);
            encryptionOngoing = true;
            new Thread(() => Pair(pairing, peer, ioCapability, oob, mitm, bond)) { IsBackground = true, Name = "Pairing" }.Start();
            return true;
        }

        /// <summary>
        /// Encrypts the link with the keys the bond store holds for the connected peer (a key refresh if the
        /// link is encrypted already), and waits for it.
        /// </summary>
        /// <returns>True once encrypted; false when not connected, with no bond for the peer, or when the peer
        /// refuses the keys.</returns>
        public bool RefreshKeys()
        {
            CheckOpen();
            Tuple<byte[], ushort, ulong> keys;
            lock (bonds)
            {
                if (!connected || encryptionOngoing || !bonds.TryGetValue(peerAddress.ToString(), out keys))
                {
                    return false;
                }
            }
            encryptionOngoing = true;
            try
            {
                bool refresh = linkEncrypted;
                hci.HciStartEncryption(connectionHandle, Enumerable.Reverse(BitConverter.GetBytes(keys.Item3)).ToArray(), keys.Item2, keys.Item1);
                HciEvent done = hci.WaitForEvent(refresh ? btle_event_code_t.BTLE_EVT_CODE_ENCRYPTION_KEY_REFRESH_COMPLETE
                    : btle_event_code_t.BTLE_EVT_CODE_ENCRYPTION_CHANGE);
                var change = done as HciEncryptionChangeEvent;
                var refreshed = done as HciEncryptionKeyRefreshCompleteEvent;
                bool encrypted = change != null ? change.GetStatus() == btle_status_codes_t.BTLE_NO_ERROR
                    : refreshed != null && refreshed.GetStatus() == btle_status_codes_t.BTLE_NO_ERROR;
                // A refresh that fails leaves the link encrypted with the key it had.
                linkEncrypted = encrypted || refresh;
                Debugging.Entry(string.Format("Encryption with the stored keys: {0}", done != null ? done.ToString() : "no answer"));
                return encrypted;
            }
            finally
            {
                encryptionOngoing = false;
            }
        }

        public bool IsEncryptionOngoing()
        {
            return encryptionOngoing;
        }

        public bool IsLinkEncrypted()
        {
            return connected && linkEncrypted;
        }

        /// <summary>
        /// Forgets every bond.
        /// </summary>
        public void DeleteBondInfo()
        {
            RestoreBondInfo(string.Empty);
        }

        /// <summary>
        /// The bond store as text: per bond "ADDRESS,LTK,EDIV,RAND" in hex (LTK and RAND most significant
        /// digit first), bonds separated by ';'.
        /// </summary>
        public string GetBondInfo()
        {
            lock (bonds)
            {
                return string.Join(";", bonds.Select(b => string.Format("{0},{1},{2:X4},{3:X16}",
                    b.Key, PackUnpack.ConvertByteArrayToHexString(b.Value.Item1), b.Value.Item2, b.Value.Item3)));
            }
        }

        /// <summary>
        /// Replaces the bond store with the bonds of a GetBondInfo text; reports the bonded peers through
        /// GattResponse.BondedDevicesResponse.
        /// </summary>
        public void RestoreBondInfo(string bondInformation)
        {
            var addresses = new List<WbDeviceAddress>();
            lock (bonds)
            {
                bonds.Clear();
                foreach (string bond in bondInformation.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] fields = bond.Split(',');
                    bonds[fields[0]] = Tuple.Create(PackUnpack.ConvertHexStringToByteArray(fields[1]),
                        ushort.Parse(fields[2], NumberStyles.HexNumber), ulong.Parse(fields[3], NumberStyles.HexNumber));
                    addresses.Add(WbDeviceAddress.Parse(fields[0]));
                }
            }
            gattResponse.BondedDevicesResponse(addresses);
        }

        private void ReadOwnAddress()
        {
            ownAddress = ((HciReadBdAddrEvent)hci.HciReadPublicDeviceAddress()).GetPublicDeviceAddress();
        }

        /// <summary>
        /// A new link: the SMP engine for it, which this central drives from its public address.
        /// </summary>
        private void StartSecurity(HciLLConnectionCreatedEvent created)
        {
            peerAddress = created.GetPeerAddress();
            linkEncrypted = false;
            var newSmp = new SmpCentral(l2cap, hci, connectionHandle, (byte)btle_address_type_t.PUBLIC, ownAddress,
                (byte)created.GetAddressType(), peerAddress);
            newSmp.SecurityRequestReceived += sdu => { if (smp == newSmp) OnSecurityRequest((SmpSecurityRequest)sdu); };
            smp = newSmp;
        }

        private void OnSecurityRequest(SmpSecurityRequest request)
        {
            bool bonding = (request.AuthRequirements & SmpAuthRequirements.Bonding) != 0;
            bool mitm = (request.AuthRequirements & SmpAuthRequirements.MitmNoBonding) != 0;
            Debugging.Entry(string.Format("Security request: bonding {0}, MITM {1}", bonding, mitm));
            Raise(() => { if (SecurityRequestEvent != null) SecurityRequestEvent(bonding, mitm); });
        }

        /// <summary>
        /// Runs a pairing to its end, off the caller's thread, with the callbacks set now answering the key
        /// requests.
        /// </summary>
        private void Pair(SmpCentral pairing, string peer, SmpIoCapability ioCapability, bool oob, bool mitm, bool bond)
        {
            Action<PythonDictionary> passkeyRequest = PasskeyRequestEvent;
            Action<PythonDictionary> oobKeyRequest = OobKeyRequestEvent;
            Action<int> displayPasskey = DisplayPasskeyEvent;
            PasskeyRequestDelegate onPasskeyRequest = () =>
            {
                PythonDictionary reply = AskUser(passkeyRequest);
                return reply == null || IsRejected(reply) ? -1 : Convert.ToInt32(reply["key"]);
            };
            OobKeyRequestDelegate onOobKeyRequest = () =>
            {
                PythonDictionary reply = AskUser(oobKeyRequest);
                return reply == null || IsRejected(reply) ? null : reply["key"] as byte[];
            };
            GattResponseDelegate onDisplayPasskey = (data, category) =>
            {
                if (category == GattResponse.ResponseCategory.PasskeyDisplay)
                {
                    Raise(() => displayPasskey((int)data));
                }
            };
            if (passkeyRequest != null)
            {
                GattResponse.PasskeyRequestEvent += onPasskeyRequest;
            }
            if (oobKeyRequest != null)
            {
                GattResponse.OobKeyRequestEvent += onOobKeyRequest;
            }
            if (displayPasskey != null)
            {
                GattResponse.GattResponseEvent += onDisplayPasskey;
            }
            try
            {
                bool paired = pairing.Pair(ioCapability, oob, mitm, bond);
                if (paired && bond && pairing.LongTermKey != null)
                {
                    lock (bonds)
                    {
                        bonds[peer] = Tuple.Create(pairing.LongTermKey, pairing.Ediv, pairing.Rand);
                    }
                }
                linkEncrypted = paired && pairing == smp;
                Debugging.Entry(paired ? "Paired." : string.Format("Pairing failed: {0}", pairing.FailedReason));
            }
            catch (Exception e)
            {
                Debugging.Entry(string.Format("Pairing failed: {0}", e.Message));
            }
            finally
            {
                GattResponse.PasskeyRequestEvent -= onPasskeyRequest;
                GattResponse.OobKeyRequestEvent -= onOobKeyRequest;
                GattResponse.GattResponseEvent -= onDisplayPasskey;
                encryptionOngoing = false;
            }
        }

        /// <summary>
        /// Hands an empty dictionary to a key request callback through Run and waits for it to be filled.
        /// </summary>
        /// <returns>The dictionary, or null when Run did not deliver the request in time.</returns>
        private PythonDictionary AskUser(Action<PythonDictionary> request)
        {
            var reply = new PythonDictionary();
            var answered = new ManualResetEvent(false);
            Raise(() =>
            {
                try
                {
                    request(reply);
                }
                finally
                {
                    answered.Set();
                }
            });
            return answered.WaitOne(KeyRequestTimeoutMs) ? reply : null;
        }

        /// <summary>
        /// A reply without a key, or with "reject" (the key is there then too), rejects the request.
        /// </summary>
        private static bool IsRejected(PythonDictionary reply)
        {
            return !reply.ContainsKey("key") || (reply.ContainsKey("reject") && Convert.ToBoolean(reply["reject"]));
        }
    }
}
