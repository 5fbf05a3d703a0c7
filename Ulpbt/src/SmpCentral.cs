using System;
using System.Collections.Concurrent;
using System.Linq;
using hci_coder;

namespace Ulpbt
{
    /// <summary>
    /// The central's side of LE legacy pairing on one connection: pairing request and response,
    /// confirm and random checked with c1, the STK from s1, encryption with it, then the keys the
    /// peer distributes. AES runs in the controller (Hci.HciEncrypt). Byte arrays inside are least
    /// significant octet first, as SMP carries them. Pair blocks, so call it from neither the
    /// driver's event thread nor a handler of SecurityRequestReceived.
    /// </summary>
    public class SmpCentral
    {
        /// <summary>
        /// SMP's transaction timeout, per packet awaited.
        /// </summary>
        private const int timeoutMs = 30000;
        private L2cap l2cap;
        private Hci hci;
        private ushort connectionHandle;
        private byte initiatorAddressType;
        private byte responderAddressType;
        private byte[] initiatorAddress;
        private byte[] responderAddress;
        private WbDeviceAddress peerAddress;
        private BlockingCollection<SmpPacket> received = new BlockingCollection<SmpPacket>();
        private GattResponse gattResponse = new GattResponse();

        /// <summary>
        /// Raised, on the driver's thread, when the peer sends a Security Request.
        /// </summary>
        public event L2capSmpHandler SecurityRequestReceived;

        /// <summary>
        /// The LTK the peer distributed, most significant octet first as Hci.HciStartEncryption
        /// takes it; null until a bonding pairing kept one.
        /// </summary>
        public byte[] LongTermKey { get; private set; }
        public ushort Ediv { get; private set; }
        public ulong Rand { get; private set; }

        /// <summary>
        /// The encryption key sizes, in octets, this central accepts: 7 to 16 unless set.
        /// </summary>
        public byte MinimumEncryptionKeySize { get; set; }
        public byte MaximumEncryptionKeySize { get; set; }

        /// <summary>
        /// Why the last pairing failed (sent or received Pairing Failed); null otherwise.
        /// </summary>
        public SmpPairingFailedReason? FailedReason { get; private set; }

        /// <param name="initiatorAddressType">0 public, 1 random: this central's address.</param>
        /// <param name="responderAddressType">0 public, 1 random: the peer's address.</param>
        public SmpCentral(L2cap l2cap, Hci hci, ushort connectionHandle,
            byte initiatorAddressType, WbDeviceAddress initiatorAddress,
            byte responderAddressType, WbDeviceAddress responderAddress)
        {
            this.l2cap = l2cap;
            this.hci = hci;
            this.connectionHandle = connectionHandle;
            this.initiatorAddressType = initiatorAddressType;
            this.responderAddressType = responderAddressType;
            this.initiatorAddress = initiatorAddress.GetAddressBytes().Reverse().ToArray();
            this.responderAddress = responderAddress.GetAddressBytes().Reverse().ToArray();
            peerAddress = responderAddress;
            MinimumEncryptionKeySize = 7;
            MaximumEncryptionKeySize = 16;
            l2cap.SmpEvent += l2cap_SmpEvent;
        }

        private void l2cap_SmpEvent(L2capSdu sdu)
        {
            if (sdu is SmpSecurityRequest)
            {
                if (SecurityRequestReceived != null)
                {
                    SecurityRequestReceived(sdu);
                }
            }
            else if (sdu != null)
            {
                received.Add((SmpPacket)sdu);
            }
        }

        /// <summary>
        /// Runs the pairing to its end. True once the link is encrypted with the STK and the keys
        /// the peer distributes are kept (bonding then reported by BondingCompleteResponse); false
        /// on Pairing Failed from either side (see FailedReason) or when an answer does not come.
        /// A passkey is asked for through PasskeyRequest, or shown through DisplayPasskey, as the
        /// two IO capabilities decide; an OOB key comes from OobKeyRequest, 16 octets least
        /// significant first.
        /// </summary>
        public bool Pair(SmpIoCapability ioCapability, bool oobPresent, bool mitm, bool bond)
        {
            SmpPacket stale;
            while (received.TryTake(out stale))
            {
            }
            FailedReason = null;

            SmpPairingRequest request = new SmpPairingRequest();
            request.IoCapability = ioCapability;
            request.OobDataPresent = oobPresent ? SmpOobDataPresent.OobAuthDataPresent : SmpOobDataPresent.OobAuthDataNotPresent;
            request.AuthRequirements = (bond ? SmpAuthRequirements.Bonding : 0) | (mitm ? SmpAuthRequirements.MitmNoBonding : 0);
            request.MaximumEncryptionSize = MaximumEncryptionKeySize;
            request.ResponderKeyDistribution = bond ? SmpKeyDistribution.EncKey : 0;
            SmpPairingResponse response = exchange(request) as SmpPairingResponse;
            if (response == null)
            {
                return false;
            }
            if (response.MaximumEncryptionSize < MinimumEncryptionKeySize)
            {
                return fail(SmpPairingFailedReason.EncryptionKeySize);
            }

            // Temporary key: 0 for Just Works, the passkey, or the OOB key.
            byte[] tk = new byte[16];
            bool peerMitm = (response.AuthRequirements & SmpAuthRequirements.MitmNoBonding) != 0;
            if (oobPresent && response.OobDataPresent == SmpOobDataPresent.OobAuthDataPresent)
            {
                byte[] oobKey = gattResponse.OobKeyRequest();
                if (oobKey == null)
                {
                    return fail(SmpPairingFailedReason.OobNotAvailable);
                }
                tk = oobKey;
            }
            else if ((mitm || peerMitm) && usesPasskey(ioCapability, response.IoCapability))
            {
                int passkey;
                if (centralEntersPasskey(ioCapability, response.IoCapability))
                {
                    passkey = gattResponse.PasskeyRequest();
                    if (passkey < 0)
                    {
                        return fail(SmpPairingFailedReason.PasskeyEntryFailed);
                    }
                }
                else
                {
                    passkey = (int)(BitConverter.ToUInt32(random(), 0) % 1000000);
                    gattResponse.DisplayPasskey(passkey);
                }
                BitConverter.GetBytes(passkey).CopyTo(tk, 0);
            }

            byte[] preq = request.GetPacket();
            byte[] pres = response.GetPacket();
            byte[] mrand = random().Concat(random()).ToArray();
            SmpPairingConfirm confirm = new SmpPairingConfirm();
            confirm.ConfirmValue = c1(tk, mrand, preq, pres);
            SmpPairingConfirm peerConfirm = exchange(confirm) as SmpPairingConfirm;
            if (peerConfirm == null)
            {
                return false;
            }
            SmpPairingRandom pairingRandom = new SmpPairingRandom();
            pairingRandom.RandomValue = mrand;
            SmpPairingRandom peerRandom = exchange(pairingRandom) as SmpPairingRandom;
            if (peerRandom == null)
            {
                return false;
            }
            if (!c1(tk, peerRandom.RandomValue, preq, pres).SequenceEqual(peerConfirm.ConfirmValue))
            {
                return fail(SmpPairingFailedReason.ConfirmValueFailed);
            }

            // s1: the low halves of Mrand (least significant) and Srand; the STK keeps only the
            // octets of the smaller of the two maximum key sizes.
            byte[] stk = e(tk, mrand.Take(8).Concat(peerRandom.RandomValue.Take(8)).ToArray());
            for (int i = Math.Min(response.MaximumEncryptionSize, request.MaximumEncryptionSize); i < 16; i++)
            {
                stk[i] = 0;
            }
            hci.HciStartEncryption(connectionHandle, new byte[8], 0, stk.Reverse().ToArray());
            HciEncryptionChangeEvent change = hci.WaitForEvent(btle_event_code_t.BTLE_EVT_CODE_ENCRYPTION_CHANGE) as HciEncryptionChangeEvent;
            if (change == null || change.GetStatus() != btle_status_codes_t.BTLE_NO_ERROR)
            {
                return false;
            }

            if ((response.ResponderKeyDistribution & request.ResponderKeyDistribution & SmpKeyDistribution.EncKey) != 0)
            {
                SmpEncryptionInformation encryptionInformation = next() as SmpEncryptionInformation;
                SmpMasterIdentification masterIdentification = next() as SmpMasterIdentification;
                if (encryptionInformation == null || masterIdentification == null)
                {
                    return false;
                }
                LongTermKey = encryptionInformation.LongTermKey.Reverse().ToArray();
                Ediv = masterIdentification.Ediv;
                Rand = masterIdentification.Rand;
            }
            if (bond)
            {
                gattResponse.BondingCompleteResponse(peerAddress);
            }
            return true;
        }

        /// <summary>
        /// Legacy pairing enters a passkey unless a side has neither input nor output, or neither
        /// side has a keyboard.
        /// </summary>
        private static bool usesPasskey(SmpIoCapability central, SmpIoCapability peer)
        {
            bool keyboard = central == SmpIoCapability.KeyboardOnly || central == SmpIoCapability.KeyboardDisplay
                || peer == SmpIoCapability.KeyboardOnly || peer == SmpIoCapability.KeyboardDisplay;
            return keyboard && central != SmpIoCapability.NoInputNoOutput && peer != SmpIoCapability.NoInputNoOutput;
        }

        /// <summary>
        /// The central types the passkey when it has only a keyboard, or keyboard and display
        /// facing a peer that can only display; otherwise it shows one for the peer to type.
        /// </summary>
        private static bool centralEntersPasskey(SmpIoCapability central, SmpIoCapability peer)
        {
            return central == SmpIoCapability.KeyboardOnly || (central == SmpIoCapability.KeyboardDisplay
                && (peer == SmpIoCapability.DisplayOnly || peer == SmpIoCapability.DisplayYesNo));
        }

        private SmpPacket exchange(SmpPacket packet)
        {
            l2cap.Send(packet);
            return next();
        }

        /// <summary>
        /// The peer's next SMP packet; null on timeout or Pairing Failed.
        /// </summary>
        private SmpPacket next()
        {
            SmpPacket packet;
            if (!received.TryTake(out packet, timeoutMs))
            {
                return null;
            }
            if (packet is SmpPairingFailed)
            {
                FailedReason = ((SmpPairingFailed)packet).PairingFailedReason;
                return null;
            }
            return packet;
        }

        private bool fail(SmpPairingFailedReason reason)
        {
            SmpPairingFailed failed = new SmpPairingFailed();
            failed.PairingFailedReason = reason;
            l2cap.Send(failed);
            FailedReason = reason;
            return false;
        }

        private byte[] random()
        {
            return ((HciLeRandEvent)hci.HciRand()).GetRand();
        }

        /// <summary>
        /// c1 = e(k, e(k, r XOR p1) XOR p2), p1 = pres || preq || rat || iat,
        /// p2 = padding || ia || ra.
        /// </summary>
        private byte[] c1(byte[] k, byte[] r, byte[] preq, byte[] pres)
        {
            byte[] p1 = new byte[] { initiatorAddressType, responderAddressType }.Concat(preq).Concat(pres).ToArray();
            byte[] p2 = responderAddress.Concat(initiatorAddress).Concat(new byte[4]).ToArray();
            return e(k, xor(e(k, xor(r, p1)), p2));
        }

        /// <summary>
        /// AES-128 in the controller; HciEncrypt takes key and data most significant octet first
        /// and the result comes least significant first.
        /// </summary>
        private byte[] e(byte[] key, byte[] data)
        {
            return ((HciLeEncryptEvent)hci.HciEncrypt(key.Reverse().ToArray(), data.Reverse().ToArray())).GetEncryptedData();
        }

        private static byte[] xor(byte[] a, byte[] b)
        {
            return a.Select((x, i) => (byte)(x ^ b[i])).ToArray();
        }
    }
}
