/*
 * Holds the uint256 returned by marketStarPrice as a BigInteger, so values larger than any
 * built-in integer type still decode.
 */
using System.Numerics;
using Nethereum.Hex.HexTypes;
using Nethereum.ABI.FunctionEncoding.Attributes;

namespace Blockchain.Contracts.MarketPlace.ContractDefinition
{
    public class MarketStarPriceOutputDTO : MarketStarPriceOutputDTOBase { }

    [FunctionOutput]
    public class MarketStarPriceOutputDTOBase : IFunctionOutputDTO 
    {
        [Parameter("uint256", "", 1)]
        public virtual BigInteger ReturnValue1 { get; set; }
    }
}
