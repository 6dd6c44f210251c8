// Plain stand-in of the Ethereum node: the JSON-RPC calls that Nethereum sends for the game. Signed
// transactions are decoded and take effect on the game server's data: burn (the card leaves its
// owner), buyCardFromAdmin (a new card for the value paid), enlist_token_for_auction (the card is
// listed) and transfer (the sender's stars drop).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Nethereum.Hex.HexConvertors.Extensions;
using Nethereum.Model;
using Nethereum.RLP;
using Nethereum.Signer;
using Nethereum.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
    public static class EthNode
    {
        public static BigInteger StartingBalance = BigInteger.Pow(10, 19);
        public static int EachSupply = 10000;
        public static readonly Dictionary<int, int> Minted = new Dictionary<int, int> { [1] = 0, [2] = 0, [3] = 0 };
        static readonly Dictionary<string, BigInteger> balances = new Dictionary<string, BigInteger>();
        static readonly Dictionary<string, int> nonces = new Dictionary<string, int>();

        static string Selector(string signature) => Sha3Keccack.Current.CalculateHash(signature).Substring(0, 8);
        static readonly string Burn = Selector("burn(uint256)"), Buy = Selector("buyCardFromAdmin(uint256)"),
            Enlist = Selector("enlist_token_for_auction(uint256,uint256,uint256)"), Transfer = Selector("transfer(address,uint256)"),
            Supply = Selector("supply_of_each_token()"), MintedSupply = Selector("minted_supply_token(uint256,uint256)");

        public static BigInteger BalanceOf(string address)
        {
            address = address.ToLowerInvariant();
            return balances.TryGetValue(address, out var b) ? b : balances[address] = StartingBalance;
        }

        static string Hex(BigInteger value) => "0x" + value.ToString("x").TrimStart('0').PadLeft(1, '0');
        static string Word(BigInteger value) => "0x" + value.ToString("x").TrimStart('0').PadLeft(64, '0');
        static BigInteger Arg(string data, int index) => data.Substring(8 + 64 * index, 64).HexToBigInteger(false);

        public static async Task Handle(HttpContext context)
        {
            var request = JObject.Parse(await new System.IO.StreamReader(context.Request.Body).ReadToEndAsync());
            var answer = new JObject { ["jsonrpc"] = "2.0", ["id"] = request["id"] };
            try
            {
                lock (GameServer.Lock) answer["result"] = JToken.FromObject(Call((string)request["method"], (JArray)request["params"] ?? new JArray()));
            }
            catch (Exception e)
            {
                answer["error"] = new JObject { ["code"] = -32000, ["message"] = e.Message };
            }
            context.Response.ContentType = "application/json";
            await context.Response.WriteAsync(answer.ToString(Formatting.None));
        }

        static object Call(string method, JArray args)
        {
            switch (method)
            {
                case "eth_chainId": return "0x539";
                case "net_version": return "1337";
                case "eth_blockNumber": return "0x1";
                case "eth_gasPrice": return "0x3b9aca00";
                case "eth_estimateGas": return "0x30d40";
                case "eth_getBalance": return Hex(BalanceOf((string)args[0]));
                case "eth_getTransactionCount":
                    return Hex(nonces.TryGetValue(((string)args[0]).ToLowerInvariant(), out var n) ? n : 0);
                case "eth_call": return Query(((string)args[0]["data"] ?? (string)args[0]["input"]).RemoveHexPrefix());
                case "eth_sendRawTransaction": return SendRaw((string)args[0]);
                default: throw new InvalidOperationException("Method not supported: " + method);
            }
        }

        static string Query(string data)
        {
            var selector = data.Substring(0, 8);
            if (selector == Supply) return Word(EachSupply);
            if (selector == MintedSupply) return Word(Minted.TryGetValue((int)Arg(data, 1), out var count) ? count : 0);
            throw new InvalidOperationException("execution reverted");
        }

        static string SendRaw(string raw)
        {
            dynamic tx = TransactionFactory.CreateTransaction(raw);
            var sender = TransactionVerificationAndRecovery.GetSenderAddress(raw).ToLowerInvariant();
            string data = ((byte[])tx.Data ?? Array.Empty<byte>()).ToHex();
            BigInteger value = ((byte[])tx.Value).ToBigIntegerFromRLPDecoded();
            var user = GameServer.Users.Find(u => string.Equals(u.publickey, sender, StringComparison.OrdinalIgnoreCase));
            if (BalanceOf(sender) < value) throw new InvalidOperationException("insufficient funds");
            var selector = data.Length >= 8 ? data.Substring(0, 8) : "";
            if (selector == Burn)
            {
                int card = (int)Arg(data, 0);
                var owned = user?.cards.Values.FirstOrDefault(list => list.Contains(card));
                if (owned == null) throw new InvalidOperationException("execution reverted: not the owner");
                owned.Remove(card);
            }
            else if (selector == Buy)
            {
                int type = (int)Arg(data, 0);
                if (user == null || type < 1 || type > 3) throw new InvalidOperationException("execution reverted");
                GameServer.GiveCards(user, GameServer.CardTypes[type - 1], 1);
                Minted[type]++;
            }
            else if (selector == Enlist)
            {
                int card = (int)Arg(data, 0);
                if (user?.TypeOf(card) == null) throw new InvalidOperationException("execution reverted: not the owner");
                GameServer.Listings.Add(new Dictionary<string, object>
                {
                    ["token_id"] = card, ["token_type"] = user.TypeOf(card), ["seller"] = sender,
                    ["current_bid"] = (int)Arg(data, 1), ["bid_count"] = 0, ["auction_type"] = (int)Arg(data, 2),
                });
            }
            else if (selector == Transfer && user != null)
            {
                int amount = (int)Arg(data, 1);
                if (user.stars < amount) throw new InvalidOperationException("execution reverted: not enough stars");
                user.stars -= amount;
            }
            balances[sender] = BalanceOf(sender) - value;
            nonces[sender] = (nonces.TryGetValue(sender, out var nonce) ? nonce : 0) + 1;
            return "0x" + Sha3Keccack.Current.CalculateHashFromHex(raw);
        }
    }
}
