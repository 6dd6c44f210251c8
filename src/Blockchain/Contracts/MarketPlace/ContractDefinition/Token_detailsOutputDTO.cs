/*
 * Decodes the five outputs of token_details into availability, buyer and seller addresses, a price
 * and an ownership-only flag. Nethereum fills each property from the returned data by its
 * Parameter order number.
 */
using System.Numerics;
using Nethereum.Hex.HexTypes;
using Nethereum.ABI.FunctionEncoding.Attributes;

namespace Blockchain.Contracts.MarketPlace.ContractDefinition
{
    public class Token_detailsOutputDTO : Token_detailsOutputDTOBase { }

    [FunctionOutput]
    public class Token_detailsOutputDTOBase : IFunctionOutputDTO 
    {
        [Parameter("bool", "is_available", 1)]
        public virtual bool Is_available { get; set; }
        [Parameter("address", "buyer", 2)]
        public virtual string Buyer { get; set; }
        [Parameter("address", "seller", 3)]
        public virtual string Seller { get; set; }
        /// <summary>
        /// The price is a uint256 in the contract's smallest units, kept as a BigInteger so that no
        /// value overflows.
        /// </summary>
        [Parameter("uint256", "price", 4)]
        public virtual BigInteger Price { get; set; }
        [Parameter("bool", "ownershipOnly", 5)]
        public virtual bool OwnershipOnly { get; set; }
    }
}
