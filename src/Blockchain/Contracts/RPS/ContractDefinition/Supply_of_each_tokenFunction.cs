using System.Numerics;
using Nethereum.Hex.HexTypes;
using Nethereum.ABI.FunctionEncoding.Attributes;
using Nethereum.Contracts;

namespace Blockchain.Contracts.RPS.ContractDefinition
{
    public class Supply_of_each_tokenFunction : Supply_of_each_tokenFunctionBase
    {
    }

    /// <summary>
    /// Reads the supply each card type starts with; no inputs.
    /// </summary>
    [Function("supply_of_each_token", "uint256")]
    public class Supply_of_each_tokenFunctionBase : FunctionMessage
    {
    }
}
