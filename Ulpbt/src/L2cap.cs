/*
 * Carries L2CAP traffic for one HCI connection. Outgoing SDUs are wrapped in an L2capPacket,
 * serialised, and sent as an HCI data packet tagged with the stored connection id and flags.
 * Incoming HCI data from the driver is filtered by connection id, parsed by L2capSduFactory, and
 * passed by runtime type to the ATT, SMP or signalling subscribers. The constructor subscribes to
 * the driver, so an instance listens as soon as it is built.
 */
using System;

namespace Ulpbt {
    public class L2cap : IL2cap {
        private L2capAttHandler attHandler;
        private L2capSmpHandler smpHandler;
        private L2capSignalingHandler signalingHandler;

        private ushort connectionId;
        /// <summary>
        /// Neither flag is assigned in this class, so Send always passes their default value of 0.
        /// </summary>
        private byte packetBoundaryFlag;
        private byte boundaryCheckFlag;

        private HciDriver hciDriver;
        private IHciDataComm hciDataComm;

        public event L2capAttHandler AttEvent {
            add {
                attHandler += value;
            }
            remove {
                attHandler -= value;
            }
        }

        public event L2capSmpHandler SmpEvent {
            add {
                smpHandler += value;
            }
            remove {
                smpHandler -= value;
            }
        }

        /// <summary>
        /// Raised when an LE signalling packet (e.g. a connection parameter update request) is received.
        /// </summary>
        public event L2capSignalingHandler SignalingEvent {
            add {
                signalingHandler += value;
            }
            remove {
                signalingHandler -= value;
            }
        }

        public L2cap(ushort connId, HciDriver driver, IHciDataComm dataComm) {
            hciDriver = driver;
            hciDataComm = dataComm;
            connectionId = connId;
            init();
        }

        private void init() {
            registerEventListeners();
        }

        private void registerEventListeners() {
            hciDriver.HciData += hciDriver_hciData;
        }

        public virtual void Send(L2capSdu sdu) {
            L2capPacket l2capPacket = new L2capPacket();
            l2capPacket.ServiceDataUnit = sdu;

            // The serialised L2CAP packet becomes the HCI packet's payload.
            byte[] tempPacket = l2capPacket.GetPacket();
            HciDataPacket hciDataPacket = HciDataPacket.InstantiateWithData(
                    connectionId,
                    packetBoundaryFlag,
                    boundaryCheckFlag,
                    tempPacket);

            hciDataComm.SendDataPacket(hciDataPacket);
        }

        private void hciDriver_hciData(byte[] packet, HciDataPacket dataPacket) {
            // The driver raises HciData for every connection, so each L2cap instance on a shared
            // driver keeps only packets carrying its own id.
            if (dataPacket.GetConnectionId() != connectionId) {
                return;
            }
            byte[] data = dataPacket.GetData();
            L2capSdu l2capSdu = L2capSduFactory.Instantiate(data);
            if (l2capSdu is AttPacket) {
                // With no subscriber for a matching type, the SDU is dropped without notice.
                if (attHandler != null) {
                    attHandler(l2capSdu);
                }
            } else if (l2capSdu is SmpPacket) {
                if (smpHandler != null) {
                    smpHandler(l2capSdu);
                }
            } else if (l2capSdu is L2capSignalingPacket) {
                if (signalingHandler != null) {
                    signalingHandler(l2capSdu);
                }
            } else {
                // The exception propagates to whatever raised the driver's HciData event.
                throw new ArgumentException("Unknown sdu type");
            }
        }
    }
}
