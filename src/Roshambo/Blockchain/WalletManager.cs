using System;
using System.Collections;
using Nethereum.Hex.HexConvertors.Extensions;
using Nethereum.Signer;
using UnityEngine;

namespace Roshambo.Blockchain
{
    /// <summary>
    /// The player's wallet: key creation, address derivation and the balance on the chain.
    /// </summary>
    public static class WalletManager
    {
        /// <summary>
        /// Makes a new key pair into Static.PrivateKey and Static.walletAddress. Slow enough to run
        /// on a worker thread.
        /// </summary>
        public static void CreateAccount(string password)
        {
            var key = EthECKey.GenerateKey();
            Static.PrivateKey = key.GetPrivateKeyAsBytes().ToHex(true);
            Static.walletAddress = key.GetPublicAddress();
        }

        /// <summary>
        /// Throws when the text is not a 32 byte hex key.
        /// </summary>
        public static string PublicAddressFromPrivateKey(string privateKey)
        {
            if (privateKey.HexToByteArray().Length != 32)
            {
                throw new FormatException("A private key has 32 bytes");
            }
            return new EthECKey(privateKey).GetPublicAddress();
        }

        /// <summary>
        /// Calls back with the balance in ether; no call back when the node does not answer.
        /// </summary>
        public static IEnumerator getAccountBalance(string address, Action<decimal> callback)
        {
            var request = new Nethereum.Web3.Web3(Static.EthNetworkURL).Eth.GetBalance.SendRequestAsync(address);
            while (!request.IsCompleted)
            {
                yield return null;
            }
            if (request.IsCompletedSuccessfully)
            {
                callback(Nethereum.Web3.Web3.Convert.FromWei(request.Result.Value));
            }
            else
            {
                Debug.LogError("Balance request failed: " + request.Exception?.GetBaseException().Message);
            }
        }
    }
}
