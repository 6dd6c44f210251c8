using System.Collections;
using Nethereum.JsonRpc.UnityClient;
using UnityEngine;

namespace Roshambo.Blockchain
{
    public enum TRANSFER_RESULT
    {
        NONE,
        PENDING,
        SUCCESS,
        FAILURE,
    }

    /// <summary>
    /// Sends star tokens from the player's wallet to the market.
    /// </summary>
    public class TransferStars : MonoBehaviour
    {
        public static TransferStars Instance;

        void Awake()
        {
            if (!Instance)
            {
                Instance = this;
            }
        }

        /// <summary>
        /// Result goes PENDING while the transfer is sent, then SUCCESS with a transaction hash, or
        /// FAILURE.
        /// </summary>
        public IEnumerator StarTransaction(TransferResult result, int count)
        {
            result.value = TRANSFER_RESULT.PENDING;
            var transfer = new OfflineSigning.TransferFunction()
            {
                To = ContractService.marketContractAddress,
                TokenAmount = count
            };
            var request = new TransactionSignedUnityRequest(Static.EthNetworkURL, Static.PrivateKey);
            yield return request.SignAndSendTransaction(transfer, ContractService.starContractAddress);
            Debug.Log("Star transfer TX Hash: " + request.Result);
            result.value = request.Result == null ? TRANSFER_RESULT.FAILURE : TRANSFER_RESULT.SUCCESS;
        }
    }
}
