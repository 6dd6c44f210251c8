/*
 * Decodes the three unnamed results of getBidStatus_for_token_ownership by position into a bool,
 * an address string and a BigInteger.
 */
using System.Numerics;
using Nethereum.Hex.HexTypes;
using Nethereum.ABI.FunctionEncoding.Attributes;

namespace Blockchain.Contracts.MarketPlace.ContractDefinition
{
    public class GetBidStatus_for_token_ownershipOutputDTO : GetBidStatus_for_token_ownershipOutputDTOBase { }

    [FunctionOutput]
    public class GetBidStatus_for_token_ownershipOutputDTOBase : IFunctionOutputDTO 
    {
        /// <summary>
        /// The types and order numbers must match the contract's outputs exactly, or decoding fails
        /// or assigns values to the wrong properties.
        /// </summary>
        [Parameter("bool", "", 1)]
        public virtual bool ReturnValue1 { get; set; }
        [Parameter("address", "", 2)]
        public virtual string ReturnValue2 { get; set; }
        [Parameter("uint256", "", 3)]
        public virtual BigInteger ReturnValue3 { get; set; }
    }
}
