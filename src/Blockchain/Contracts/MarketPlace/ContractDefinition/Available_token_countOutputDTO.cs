/*
 * Holds the decoded result of a contract call whose only output is a uint256, which Nethereum
 * reads into a BigInteger by position.
 */
using System.Numerics;
using Nethereum.Hex.HexTypes;
using Nethereum.ABI.FunctionEncoding.Attributes;

namespace Blockchain.Contracts.MarketPlace.ContractDefinition
{
    public class Available_token_countOutputDTO : Available_token_countOutputDTOBase { }

    [FunctionOutput]
    public class Available_token_countOutputDTOBase : IFunctionOutputDTO 
    {
        [Parameter("uint256", "", 1)]
        public virtual BigInteger ReturnValue1 { get; set; }
    }
}
