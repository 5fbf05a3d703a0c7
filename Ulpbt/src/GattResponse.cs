/*
 * Passes results from the GATT code out to the application through static events, and asks the
 * application for answers during pairing. Notification methods wrap their data as an object
 * payload tagged with a ResponseCategory and raise the single GattResponseEvent, so a subscriber
 * switches on the category and casts the payload to the type that category carries. Request
 * methods call a dedicated event and fall back to a fixed value when nobody has subscribed. Two
 * static properties hold the shared list of service groups and a single attribute object, each
 * behind its own lock.
 */
using System;
using System.Collections.Generic;

namespace Ulpbt
{
    public class GattResponse
    {
        /// <summary>
        /// The events are static, so every GattResponse instance raises to the same set of
        /// subscribers.
        /// </summary>
        public static event IoCapabilitiesRequestDeleagte IoCapabilitiesRequestEvent;
        public static event OobKeyPresentDelegate OobKeyPresentEvent;
        public static event GattResponseDelegate GattResponseEvent;
        public static event PasskeyRequestDelegate PasskeyRequestEvent;
        public static event OobKeyRequestDelegate OobKeyRequestEvent;

        /// <summary>
        /// Backing field for GattServerObject; it is read and written only through that property.
        /// </summary>
        private static List<GattServiceGroup> _gattDatabaseObject;
        private static GattAttribute _gattAttributeUpdateObject;

        /// <summary>
        /// Assigns an empty list through the locked setter, so GattServerObject is non-null before
        /// anything else assigns it.
        /// </summary>
        static GattResponse()
        {
            GattResponse.GattServerObject = new List<GattServiceGroup>();
        }

        public static List<GattServiceGroup> GattServerObject
        {
            get
            {
                bool acquiredLock = false;
                List<GattServiceGroup> result;
                object gattServerLock = null;
                try
                {
                    // The lock object is the string literal "gattServerLock"; literals are
                    // interned, so the getter and setter lock the same instance and a read waits
                    // for a concurrent assignment. Only swapping the reference is guarded, not
                    // changes made to the list itself.
                    System.Threading.Monitor.Enter(gattServerLock = "gattServerLock", ref acquiredLock);
                    result = GattResponse._gattDatabaseObject;
                }
                finally
                {
                    // Monitor.Enter sets acquiredLock only once the lock is held, so Exit runs
                    // only when Enter succeeded.
                    if (acquiredLock)
                    {
                        System.Threading.Monitor.Exit(gattServerLock);
                    }
                }
                return result;
            }
            set
            {
                bool acquiredLock = false;
                string gattServerLock = null;
                try
                {
                    System.Threading.Monitor.Enter(gattServerLock = "gattServerLock", ref acquiredLock);
                    GattResponse._gattDatabaseObject = value;
                }
                finally
                {
                    if (acquiredLock)
                    {
                        System.Threading.Monitor.Exit(gattServerLock);
                    }
                }
            }
        }

        public static GattAttribute GattAttributeUpdateObject
        {
            get
            {
                bool acquiredLock = false;
                GattAttribute result;
                object gattAttrLock = null;
                try
                {
                    // Uses a different literal from the server lock, so access to the attribute
                    // object never waits on access to the service list.
                    System.Threading.Monitor.Enter(gattAttrLock = "gattAttrLock", ref acquiredLock);
                    result = GattResponse._gattAttributeUpdateObject;
                }
                finally
                {
                    if (acquiredLock)
                    {
                        System.Threading.Monitor.Exit(gattAttrLock);
                    }
                }
                return result;
            }
            set
            {
                bool acquiredLock = false;
                string gattAttrLock = null;
                try
                {
                    System.Threading.Monitor.Enter(gattAttrLock = "gattAttrLock", ref acquiredLock);
                    GattResponse._gattAttributeUpdateObject = value;
                }
                finally
                {
                    if (acquiredLock)
                    {
                        System.Threading.Monitor.Exit(gattAttrLock);
                    }
                }
            }
        }

        /// <summary>
        /// The payload is the List&lt;GattServiceGroup&gt; itself, which subscribers cast back from
        /// object.
        /// </summary>
        public void ServiceDiscoveryResponse(List<GattServiceGroup> services)
        {
            if (GattResponse.GattResponseEvent != null)
            {
                GattResponse.GattResponseEvent(services, GattResponse.ResponseCategory.ServiceDiscoveryResponse);
            }
        }

        public void ServiceDiscoveryCompleteResponse()
        {
            if (GattResponse.GattResponseEvent != null)
            {
                // This category carries no data, so a fresh placeholder object is sent in place of
                // null.
                GattResponse.GattResponseEvent(new object(), GattResponse.ResponseCategory.ServiceDiscoveryCompleteResponse);
            }
        }

        public void CreateDatabaseResponse(List<GattServiceGroup> serviceGroups)
        {
            if (GattResponse.GattResponseEvent != null)
            {
                GattResponse.GattResponseEvent(serviceGroups, GattResponse.ResponseCategory.CreateDatabaseResponse);
            }
        }

        public void BondingCompleteResponse(WbDeviceAddress address)
        {
            if (GattResponse.GattResponseEvent != null)
            {
                GattResponse.GattResponseEvent(address, GattResponse.ResponseCategory.BondingCompleteResponse);
            }
        }

        /// <summary>
        /// Returns the handler's passkey, or -1 when no handler is attached; with several handlers,
        /// invoking the delegate returns the last handler's result.
        /// </summary>
        public int PasskeyRequest()
        {
            if (GattResponse.PasskeyRequestEvent != null)
            {
                return GattResponse.PasskeyRequestEvent();
            }
            return -1;
        }

        public byte[] OobKeyRequest()
        {
            // Without a handler the caller gets null instead of key bytes.
            if (GattResponse.OobKeyRequestEvent == null)
            {
                return null;
            }
            return GattResponse.OobKeyRequestEvent();
        }

        /// <summary>
        /// Falls back to -1 when no handler is attached, as PasskeyRequest does.
        /// </summary>
        public int IoCapabilitiesRequest()
        {
            if (GattResponse.IoCapabilitiesRequestEvent != null)
            {
                return GattResponse.IoCapabilitiesRequestEvent();
            }
            return -1;
        }

        public bool OobKeyPresent()
        {
            // Short-circuits to false when no handler is attached, without invoking anything.
            return GattResponse.OobKeyPresentEvent != null && GattResponse.OobKeyPresentEvent();
        }

        /// <summary>
        /// The key travels boxed as an int under PasskeyDisplay.
        /// </summary>
        public void DisplayPasskey(int key)
        {
            if (GattResponse.GattResponseEvent != null)
            {
                GattResponse.GattResponseEvent(key, GattResponse.ResponseCategory.PasskeyDisplay);
            }
        }

        public void BondedDevicesResponse(List<WbDeviceAddress> listOfAddresses)
        {
            if (GattResponse.GattResponseEvent != null)
            {
                GattResponse.GattResponseEvent(listOfAddresses, GattResponse.ResponseCategory.BondedDevicesResponse);
            }
        }

        public void AttributeUpdateNotification(GattAttribute attribute)
        {
            if (GattResponse.GattResponseEvent != null)
            {
                GattResponse.GattResponseEvent(attribute, GattResponse.ResponseCategory.AttributeUpdateNotification);
            }
        }

        public void ServerAttributeUpdateNotification(GattAttribute attribute)
        {
            if (GattResponse.GattResponseEvent != null)
            {
                GattResponse.GattResponseEvent(attribute, GattResponse.ResponseCategory.ServerAttributeUpdateNotification);
            }
        }

        /// <summary>
        /// The payload is the State value itself, boxed as an object.
        /// </summary>
        public void StateChange(GattResponse.State state)
        {
            if (GattResponse.GattResponseEvent != null)
            {
                GattResponse.GattResponseEvent(state, GattResponse.ResponseCategory.StateChange);
            }
        }

        /// <summary>
        /// Packs the three values into one Tuple&lt;int, string, bool&gt; payload in argument
        /// order, for example (40, "Reading", false); finished defaults to false.
        /// </summary>
        public void ProgressChange(int percent, string message, bool finished = false)
        {
            if (GattResponse.GattResponseEvent != null)
            {
                Tuple<int, string, bool> tuple = Tuple.Create<int, string, bool>(percent, message, finished);
                GattResponse.GattResponseEvent(tuple, GattResponse.ResponseCategory.ProgressChange);
            }
        }

        public void LogMessage(string message)
        {
            if (GattResponse.GattResponseEvent != null)
            {
                GattResponse.GattResponseEvent(message, GattResponse.ResponseCategory.LogMessage);
            }
        }

        /// <summary>
        /// Sends the five connection parameters as one tuple in argument order, so subscribers read
        /// identifier from Item1 through the supervision timeout from Item5.
        /// </summary>
        public void ConnectionUpdateRequest(int identifier, double connIntervalMinMs, double connIntervalMaxMs, int latency, int supervisionTimeoutMs)
        {
            if (GattResponse.GattResponseEvent != null)
            {
                Tuple<int, double, double, int, int> tuple = Tuple.Create<int, double, double, int, int>(identifier, connIntervalMinMs, connIntervalMaxMs, latency, supervisionTimeoutMs);
                GattResponse.GattResponseEvent(tuple, GattResponse.ResponseCategory.ConnectionUpdateRequest);
            }
        }

        /// <summary>
        /// Members take implicit values from 0 in declaration order, so inserting one in the middle
        /// shifts every later number; any code that stores or compares these as integers depends on
        /// this order.
        /// </summary>
        public enum ResponseCategory
        {
            ServiceDiscoveryResponse,
            ServiceDiscoveryCompleteResponse,
            CreateDatabaseResponse,
            BondedDevicesResponse,
            BondingCompleteResponse,
            BondingKeyRequest,
            PasskeyDisplay,
            AttributeUpdateNotification,
            ServerAttributeUpdateNotification,
            LogMessage,
            StateChange,
            ProgressChange,
            ConnectionUpdateRequest
        }

        /// <summary>
        /// Also numbered from 0 in declaration order; StateChange sends one of these values as its
        /// payload.
        /// </summary>
        public enum State
        {
            StateIdle,
            StateScanning,
            StateConnecting,
            StateConnected,
            StateScriptReady,
            StateScriptStopped,
            StateScriptBusy,
            StateServerNotRunning,
            StateServerRunning
        }
    }
}
