/*
 * Transaction message for setStarsAddress, which passes one address argument to the contract.
 */
using System.Numerics;
using Nethereum.Hex.HexTypes;
using Nethereum.ABI.FunctionEncoding.Attributes;
using Nethereum.Contracts;

namespace Blockchain.Contracts.MarketPlace.ContractDefinition
{
    public class SetStarsAddressFunction : SetStarsAddressFunctionBase
    {
    }

    [Function("setStarsAddress")]
    public class SetStarsAddressFunctionBase : FunctionMessage
    {
        /// <summary>
        /// Encoding uses only the address type at position 1, so renaming the property does not
        /// change the call.
        /// </summary>
        [Parameter("address", "_address", 1)]
        public virtual string Address { get; set; }
    }
}
