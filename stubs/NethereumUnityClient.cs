// Small working replacement of Nethereum's engine client (Nethereum.JsonRpc.UnityClient): query and
// signed-transaction requests run as coroutines, handed on to Nethereum.Web3. Messages are encoded
// by their runtime type. Result is null when the call fails.
using System;
using System.Collections;
using System.Threading.Tasks;
using Nethereum.ABI.FunctionEncoding.Attributes;
using Nethereum.Contracts;
using Nethereum.Web3;
using Nethereum.Web3.Accounts;

namespace Nethereum.JsonRpc.UnityClient
{
    public class QueryUnityRequest<TFunctionMessage, TResponse>
        where TFunctionMessage : FunctionMessage, new()
        where TResponse : IFunctionOutputDTO, new()
    {
        readonly string url;
        public TResponse Result { get; private set; }
        public Exception Exception { get; private set; }

        public QueryUnityRequest(string url, string defaultAccount) { this.url = url; }

        public IEnumerator Query(TFunctionMessage functionMessage, string contractAddress)
        {
            var task = new Web3.Web3(url).Eth.GetContractQueryHandler<TFunctionMessage>()
                .QueryDeserializingToObjectAsync<TResponse>(functionMessage, contractAddress);
            while (!task.IsCompleted) yield return null;
            if (task.IsCompletedSuccessfully) Result = task.Result;
            else Exception = task.Exception;
        }
    }

    public class TransactionSignedUnityRequest
    {
        readonly string url, privateKey;
        public string Result { get; private set; }
        public Exception Exception { get; private set; }

        public TransactionSignedUnityRequest(string url, string privateKey)
        {
            this.url = url;
            this.privateKey = privateKey;
        }

        public IEnumerator SignAndSendTransaction<TContractFunction>(TContractFunction function, string contractAddress)
            where TContractFunction : FunctionMessage
        {
            Task<string> task;
            try
            {
                var web3 = new Web3.Web3(new Account(privateKey), url);
                web3.TransactionManager.UseLegacyAsDefault = true;
                var handler = web3.Eth.GetType().GetMethod("GetContractTransactionHandler")
                    .MakeGenericMethod(function.GetType()).Invoke(web3.Eth, null);
                task = (Task<string>)handler.GetType().GetMethod("SendRequestAsync", new[] { typeof(string), function.GetType() })
                    .Invoke(handler, new object[] { contractAddress, function });
            }
            catch (Exception e)
            {
                Exception = e;
                yield break;
            }
            while (!task.IsCompleted) yield return null;
            if (task.IsCompletedSuccessfully) Result = task.Result;
            else Exception = task.Exception;
        }
    }
}
