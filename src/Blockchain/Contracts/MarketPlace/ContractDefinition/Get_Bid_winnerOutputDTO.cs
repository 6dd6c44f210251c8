/*
 * Holds the one address returned by get_Bid_winner, matched by position 1 because the output has
 * no name.
 */
using System.Numerics;
using Nethereum.Hex.HexTypes;
using Nethereum.ABI.FunctionEncoding.Attributes;

namespace Blockchain.Contracts.MarketPlace.ContractDefinition
{
    public class Get_Bid_winnerOutputDTO : Get_Bid_winnerOutputDTOBase { }

    [FunctionOutput]
    public class Get_Bid_winnerOutputDTOBase : IFunctionOutputDTO 
    {
        [Parameter("address", "", 1)]
        public virtual string ReturnValue1 { get; set; }
    }
}
