/*
 * Sends signed marketplace contract transactions from Unity coroutines and reports the outcome
 * through bool callbacks. MarketFunctions keeps a static Instance set in Awake, and RunFunction
 * starts its coroutine on that instance, so a MarketFunctions component must have awoken first.
 * Each routine builds a TransactionSignedUnityRequest from the network URL and private key in
 * Static, yields while it signs and sends to the market contract, then passes false to the
 * callback when Result is null and true otherwise. OfflineSigning signs a token transfer with a
 * fixed nonce, gas and gas price, and logs the signed transaction and its hash.
 */
using Blockchain.Contracts.MarketPlace.ContractDefinition;
using Nethereum.Contracts;
using Nethereum.JsonRpc.UnityClient;
using Nethereum.Signer;
using Roshambo.Blockchain;
using System;
using System.Collections;
using System.Numerics;
using UnityEngine;

namespace Roshambo.Blockchain
{

    public class MarketFunctions : MonoBehaviour
    {
        /// <summary>
        /// Set by the first MarketFunctions to run Awake; later instances leave it unchanged.
        /// </summary>
        public static MarketFunctions Instance;

        /// <summary>
        /// Sent as AmountToSend with each admin card purchase, which Nethereum treats as wei.
        /// </summary>
        public static BigInteger cardPrice = 500;

        /// <summary>
        /// Read once during static initialization, so later changes to
        /// ContractService.marketContractAddress are not seen here; the routines read
        /// ContractService directly.
        /// </summary>
        static string contract = ContractService.marketContractAddress;

        static string _url = Static.EthNetworkURL;
        /// <summary>
        /// Incremented when RunFunctionRoutine starts and decremented only on the success path.
        /// </summary>
        static int routinesRunning = 0;

        void Awake()
        {
            // Unity's bool conversion treats a destroyed object as false, so a destroyed Instance
            // is replaced too.
            if (!Instance)
            {
                Instance = this;
            }
        }
        void Start()
        {

        }
        /// <summary>
        /// Not wrapped like RunFunction, so the caller must start this coroutine itself.
        /// </summary>
        public static IEnumerator BuyCardFromAdmin(int token_type, Action<bool> callback)
        {

            BuyCardFromAdminFunction message = new BuyCardFromAdminFunction()
            {
                AmountToSend = cardPrice,
                Token_type = token_type
            };

            Debug.LogWarning(message.GetType().ToString());
            // passing the private key into the unity request object constructor, makes it automatically sign (offline) the transactions
            // using the local key (no need to include the unsigned unity request and override the sign method)
            var transactionSignedRequest = new TransactionSignedUnityRequest(Static.EthNetworkURL, Static.PrivateKey);
            yield return transactionSignedRequest.SignAndSendTransaction(message, ContractService.marketContractAddress);
            var transactionHash = transactionSignedRequest.Result;
            // A null Result means signing or sending failed; the request's error is not passed to
            // the callback.
            if (transactionHash == null)
            {
                callback.Invoke(false);
            }
            else
            {
                Debug.Log("Transfer txn hash:" + transactionHash);
                routinesRunning--;
                callback.Invoke(true);
            }

        }

        /// <summary>
        /// Throws NullReferenceException if no MarketFunctions has awoken, since Instance is still
        /// null.
        /// </summary>
        public static void RunFunction<T>(T func, Action<bool> callback) => Instance.StartCoroutine(RunFunctionRoutine(func, callback));
        /// <summary>
        /// T is unconstrained; the `as` cast yields null for a message that is not a
        /// FunctionMessage.
        /// </summary>
        public static IEnumerator RunFunctionRoutine<T>(T transactionMessage, Action<bool> callback)
        {
            routinesRunning++;

            // passing the private key into the unity request object constructor, makes it automatically sign (offline) the transactions
            // using the local key (no need to include the unsigned unity request and override the sign method)
            var transactionSignedRequest = new TransactionSignedUnityRequest(Static.EthNetworkURL, Static.PrivateKey);

            yield return transactionSignedRequest.SignAndSendTransaction(transactionMessage as Nethereum.Contracts.FunctionMessage, ContractService.marketContractAddress);
            var transactionHash = transactionSignedRequest.Result;
            if(transactionHash == null)
            {
                callback.Invoke(false);
            }
            else
            {
                Debug.Log($"{transactionMessage} txn hash:{transactionHash}");
                routinesRunning--;
                callback.Invoke(true);
            }
            // Waits one more frame after the callback before the coroutine ends.
            yield return null;
        }


        /// <summary>
        /// Returns at once and the callback fires later; for example, id 7 and reservePrice 100
        /// become TokenId 7 and Token_reserve_price 100, with the auction type converted by
        /// RSBE.AuctionTypeToInt.
        /// </summary>
        public static void PutTokenForAuction(int id, int reservePrice, RSBE.AUCTION auctionType, Action<bool> callback)
        {
            RunFunction(new Enlist_token_for_auctionFunction()
            {
                TokenId = id,
                Token_reserve_price = reservePrice,
                Auction_type = RSBE.AuctionTypeToInt(auctionType)
            }, callback);
        }
    }

    public class OfflineSigning
    {
        /// <summary>
        /// Maps this message to transfer(address,uint256) returning bool, with the parameters
        /// encoded in order 1 then 2.
        /// </summary>
        [Nethereum.ABI.FunctionEncoding.Attributes.Function("transfer", "bool")]
        public class TransferFunction : Nethereum.Contracts.FunctionMessage
        {
            [Nethereum.ABI.FunctionEncoding.Attributes.Parameter("address", "_to", 1)]
            public string To { get; set; }

            [Nethereum.ABI.FunctionEncoding.Attributes.Parameter("uint256", "_value", 2)]
            public System.Numerics.BigInteger TokenAmount { get; set; }
        }


        public static async System.Threading.Tasks.Task Transaction()
        {
            var url = Static.EthNetworkURL;
            // Wrapping the key in an Account lets the handler sign locally.
            var web3 = new Nethereum.Web3.Web3(new Nethereum.Web3.Accounts.Account(Static.PrivateKey), url);
            var addressTo = "0x153530734b4faa6827a81e62b8dd2401675b7411";
            var transfer = new TransferFunction
            {
                To = addressTo,
                TokenAmount = 1,
                Nonce = 581,
                Gas = 210000,
                GasPrice = Nethereum.Web3.Web3.Convert.ToWei(25, Nethereum.Util.UnitConversion.EthUnit.Gwei)
            };

            var contractAddress = "0x0A27A7370D14281152f7393Ed6bE963C2019F5fe";
            var transferHandler = web3.Eth.GetContractTransactionHandler<TransferFunction>();
            // Because nonce, gas and gas price are set by hand, signing needs no node call to fill
            // them in.
            var transactionSigned = await transferHandler.SignTransactionAsync(contractAddress, transfer);
            UnityEngine.Debug.Log($"Signed transaction Fully offline (no need for node, providing manually the nonce, gas and gas price) is: {transactionSigned}");


            // The Keccak hash of the signed raw transaction equals the hash the network assigns,
            // so it is known before sending.
            var transactionHash = Nethereum.Util.Sha3Keccack.Current.CalculateHashFromHex(transactionSigned);
            UnityEngine.Debug.Log($"Predicted transaction hash: {transactionHash}");
        }
    }

    public class TransferResult
    {
        public TRANSFER_RESULT value { get; set; }

        public TransferResult()
        {
            // Starts as NONE until a result is assigned.
            value = TRANSFER_RESULT.NONE;
        }
    }
}
