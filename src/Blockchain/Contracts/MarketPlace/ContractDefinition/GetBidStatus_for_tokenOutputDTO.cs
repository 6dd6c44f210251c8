/*
 * Decodes the three unnamed outputs of getBidStatus_for_token, in order: a bool, an address string
 * and a uint256.
 */
using System.Numerics;
using Nethereum.Hex.HexTypes;
using Nethereum.ABI.FunctionEncoding.Attributes;

namespace Blockchain.Contracts.MarketPlace.ContractDefinition
{
    public class GetBidStatus_for_tokenOutputDTO : GetBidStatus_for_tokenOutputDTOBase { }

    [FunctionOutput]
    public class GetBidStatus_for_tokenOutputDTOBase : IFunctionOutputDTO 
    {
        /// <summary>
        /// Unnamed outputs get ReturnValueN names, so only the order numbers link these properties
        /// to the contract's results.
        /// </summary>
        [Parameter("bool", "", 1)]
        public virtual bool ReturnValue1 { get; set; }
        [Parameter("address", "", 2)]
        public virtual string ReturnValue2 { get; set; }
        [Parameter("uint256", "", 3)]
        public virtual BigInteger ReturnValue3 { get; set; }
    }
}
