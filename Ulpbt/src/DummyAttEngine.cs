/*
 * Stands in for an ATT engine by answering each Send with a canned response on a background
 * thread. The reply is handed to the last registered response delegate. Which response is built
 * depends on CurrentTestState. A shared handle counter decides when the replies switch from
 * attribute data to an AttributeNotFound error.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Ulpbt
{
	public class DummyAttEngine : ISduEngine
	{
		public enum TestState
		{
			DiscoverPrimaryServiceTest,
			DiscoverAllPrimaryServicesTest,
		}

		public TestState CurrentTestState { get; set; }

		/// <summary>
		/// Reused for every Send; BackgroundWorker throws if RunWorkerAsync is called while a
		/// previous run is still busy.
		/// </summary>
		private BackgroundWorker worker;
		/// <summary>
		/// Only one delegate is kept, so a later registration replaces the earlier one.
		/// </summary>
		private SduResponseDelegate sduResponseDelegate;
		private byte registeredOpcode;
		private SduHandleDelegate sduHandleDelegate;
		private ushort registeredHandle;
		private SduTimedOutHandler sduTimedOutHandler;

		/// <summary>
		/// Shared by both test states and never reset, so a second discovery run continues from
		/// wherever the first stopped.
		/// </summary>
		private ushort tempHandle = 2;

		public DummyAttEngine()
		{
			worker = new BackgroundWorker();
			sduTimedOutHandler += new SduTimedOutHandler(dummyEventHandler);
		}

		public void RegisterSduOpcodeDelegate(SduResponseDelegate sduResponseDelegate, byte opcode)
		{
			this.sduResponseDelegate = sduResponseDelegate;
			this.registeredOpcode = opcode;
		}

		public void RegisterHandleDelegate(SduHandleDelegate sduHandleDelegate, ushort handle)
		{
			this.sduHandleDelegate = sduHandleDelegate;
			this.registeredHandle = handle;
		}

		public void ProcessIncoming(L2capSdu sdu)
		{
		}

		public void Send(L2capSdu sdu)
		{
			// Removing before adding keeps exactly one DoWork handler attached, however many times
			// Send is called.
			worker.DoWork -= worker_DoWork;
			worker.DoWork += new DoWorkEventHandler(worker_DoWork);
			// The sdu is passed as the worker argument but worker_DoWork ignores it.
			worker.RunWorkerAsync(sdu);
		}

		void worker_DoWork(object sender, DoWorkEventArgs e)
		{
			switch (CurrentTestState)
			{
				case TestState.DiscoverPrimaryServiceTest:
					processDiscoverPrimaryServiceTest();
					break;
				case TestState.DiscoverAllPrimaryServicesTest:
					processDiscoverAllPrimaryServicesTest();
					break;
			}
		}

		private void processDiscoverPrimaryServiceTest()
		{
			L2capSdu response;
			// Handles run 2, 4, 6, 8, giving four data responses; from 10 on, every call yields an
			// error response.
			var handle = tempHandle;
			tempHandle += 2;
			if (handle < 10)
			{
				var readByTypeResponse = new AttReadByTypeResponse();
				var attributeValue = new byte[] {1, 2, 3, 4};
				AttAttributeData attAttributeData = new AttAttributeData(handle, attributeValue);
				readByTypeResponse.AttributeDataList = new List<AttAttributeData>();
				readByTypeResponse.AttributeDataList.Add(attAttributeData);
				response = readByTypeResponse;
			}
			else
			{
				AttErrorResponse errorResponse = new AttErrorResponse();
				errorResponse.ErrorCode = AttErrorCode.AttributeNotFound;
				response = errorResponse;
			}

			// The delegate runs on the worker thread, not on the caller's thread.
			if (sduResponseDelegate != null)
			{
				sduResponseDelegate.DynamicInvoke(response);
			}
		}

		private void processDiscoverAllPrimaryServicesTest()
		{
			L2capSdu response;
			var handle = tempHandle;
			tempHandle += 2;
			if (handle < 10)
			{
				var readByGroupTypeResponse = new AttReadByGroupTypeResponse();
				var attributeValue = new byte[] {1, 2, 3, 4};
				// The group spans handle to handle+5, e.g. handle 2 gives the range 2 to 7.
				AttGroupAttributeData attGroupAttributeData = new AttGroupAttributeData(
					handle, (UInt16) (handle + 5), attributeValue);
				readByGroupTypeResponse.AttributeDataList = new List<AttGroupAttributeData>();
				readByGroupTypeResponse.AttributeDataList.Add(attGroupAttributeData);
				response = readByGroupTypeResponse;
			}
			else
			{
				AttErrorResponse errorResponse = new AttErrorResponse();
				errorResponse.ErrorCode = AttErrorCode.AttributeNotFound;
				response = errorResponse;
			}

			if (sduResponseDelegate != null)
			{
				sduResponseDelegate.DynamicInvoke(response);
			}
		}

		private void dummyEventHandler(byte code)
		{

		}
	}
}
