namespace Telsavan.ProtocolMessage
{
	/// <summary>Requests about payments: a store receipt for the server to verify.</summary>
	public class PaymentCommand
	{
		public static MessageStructure SendIosIapReceipt(string receipt, int localId)
		{
			return SwordmanCommand.Make("SendIosIapReceipt", "receipt", receipt, "id", localId);
		}
	}
}
