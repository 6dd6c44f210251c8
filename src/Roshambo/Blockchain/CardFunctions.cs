/*
 * Reads card supply figures from the card contract over the configured Ethereum RPC URL, caches
 * them in static fields, and sends signed burn transactions for cards tied to matches. On Start,
 * UpdateSupply launches one coroutine per card type. Each of these starts both supply queries and
 * then waits on the shared routinesRunning counter. Burning begins in CheckMatchesToBurnCards,
 * which fetches each match listed in Static.BurnLists; aborted or complete matches have their
 * token list burned one token at a time, after which the entry is removed and storage is saved.
 * Instance must be set in Awake before the static methods that call Instance.StartCoroutine are
 * used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Numerics;
using Blockchain.Contracts.RPS.ContractDefinition;
using UnityEngine;
using Nethereum.Contracts.ContractHandlers;
using Nethereum.JsonRpc.UnityClient;
using Nethereum.RPC.Eth.DTOs;
using static ContractService;
using Roshambo.Networking;
using Roshambo;

namespace Roshambo.Blockchain{

/// <summary>
/// Handles card supply queries and card burning on the blockchain
/// </summary>
public class CardFunctions : MonoBehaviour
{
    /// <summary>
    /// Copied from ContractService when the class's static fields are initialised.
    /// </summary>
    static string cardContract = cardContractAddress;
    public static CardFunctions Instance;
    static string _url = Static.EthNetworkURL; // Necessary for request
    /// <summary>
    /// Stays 0 until a query succeeds, and keeps its last good value when a later query fails.
    /// </summary>
    public static int EachSupply = 0;
    public static Dictionary<RSBE.TYPE, int> minted = new Dictionary<RSBE.TYPE, int>()
    {
        { RSBE.TYPE.ROCK, 0 },
        { RSBE.TYPE.PAPER, 0 },
        { RSBE.TYPE.SCISSORS, 0 }
    };
    /// <summary>
    /// Counts in-flight query coroutines from all callers together, so any UpdateSupply(type) waits
    /// until every outstanding query has finished, not only its own two.
    /// </summary>
    static int routinesRunning = 0;

    void Awake()
    {
        // The first instance to wake keeps the slot, and later ones do not replace it.
        if (!Instance)
            Instance = this;
    }

    void Start()
    {
        UpdateSupply();
    }

    public static IEnumerator EachTokenSupply()
    {
        routinesRunning++;
        Supply_of_each_tokenFunction function = new Supply_of_each_tokenFunction();

        var queryRequest = new QueryUnityRequest<
            Supply_of_each_tokenFunction,
            Supply_of_each_tokenOutputDTOBase
        >(_url, cardContract);

        yield return queryRequest.Query(
            function,
            cardContract
        );
        // If the query produced no Result, the null-conditional leaves result null, and the cast
        // below then throws.
        var result = queryRequest.Result?.ReturnValue1;
        int finalResult;
        try
        {
            // The explicit BigInteger-to-int cast throws when the query failed or the value does not
            // fit in an int, which lands in the catch below.
            finalResult = (int)result;
                
        }
        catch
        {
            Debug.LogError($"Failed to get int from: {result} - return value in Each Token Supply");
            // -1 marks failure, so a value of -1 read from the chain is also treated as a failure
            // and not stored.
            finalResult = -1;
        }
        if(finalResult != -1)
        {
            EachSupply = finalResult;
        }
        else
        {
            Debug.LogError("EachTokenSupply failed! :(");
        }
        routinesRunning--;
    }

    public static IEnumerator MintedSupply(RSBE.TYPE type)
    {
        routinesRunning++;
        Minted_supply_tokenFunction function = new Minted_supply_tokenFunction();
        // The query takes the current season and the type's numeric token id as its two inputs.
        function.ReturnValue1 = Static.season;
        int token_id = RSBE.TypeToInt(type);
        function.ReturnValue2 = token_id;

        var queryRequest = new QueryUnityRequest<
            Minted_supply_tokenFunction,
            Minted_supply_tokenOutputDTOBase
        >(_url, cardContract);

        yield return queryRequest.Query(
            function,
            cardContract
        );

        // A null Result throws on the member access here; the catch then leaves minted[type] at
        // its previous value.
        try
        {
            var result = queryRequest.Result.ReturnValue1;
            minted[type] = (int)result;
        }
        catch
        {
            Debug.LogError("Minted Supply returned null on chain for " + RSBE.TypeToName(type));
        }

        routinesRunning--;
    }

    public static IEnumerator UpdateSupply(RSBE.TYPE type)
    {
        Instance.StartCoroutine(EachTokenSupply());
        Instance.StartCoroutine(MintedSupply(type));
        // Yields one frame at a time until the shared counter reaches zero.
        while(routinesRunning > 0)
        {
            yield return null;
        }
    }

    public static void UpdateSupply()
    {
        Instance.StartCoroutine(UpdateSupply(RSBE.TYPE.ROCK));
        Instance.StartCoroutine(UpdateSupply(RSBE.TYPE.PAPER));
        Instance.StartCoroutine(UpdateSupply(RSBE.TYPE.SCISSORS));
    }

    /// <summary>
    /// For example, EachSupply 100 with minted[ROCK] 30 gives 70 ROCK cards remaining.
    /// </summary>
    public static int getTotalSupply(RSBE.TYPE type) => EachSupply - minted[type];

    /// <summary>
    /// Runs on Static.routines rather than on Instance.
    /// </summary>
    public static void BurnCard(int token_id, Action<bool> callback) => Static.routines.StartCoroutine(BurnCardRoutine(token_id, callback));
    public static IEnumerator BurnCardRoutine(int token_id, Action<bool> callback)
    {
        var function = new BurnFunction(){
            TokenId = token_id
        };

        var transactionTransferRequest = new TransactionSignedUnityRequest(Static.EthNetworkURL, Static.PrivateKey);

        yield return transactionTransferRequest.SignAndSendTransaction(function, cardContractAddress);
        var result = transactionTransferRequest.Result;
        Debug.Log("Burn card result. TX Hash: " + result + " ");
        // Success only means a transaction hash came back, not that the transaction was mined.
        bool success = result == null ? false : true;
        callback.Invoke(success);
    }

    public static void BurnCardsForMatch(string matchID, Action<bool> callback) => Instance.StartCoroutine(BurnCardsForMatchRoutine(matchID, callback));

    static IEnumerator BurnCardsForMatchRoutine(string matchID, Action<bool> callback)
    {
        if(Static.BurnLists.ContainsKey(matchID))
        {
            var burnList = Static.BurnLists[matchID];
            // A token is removed only after a successful burn, so a failed burn is retried on the
            // next pass after the one-second wait.
            while(burnList.Count > 0)
            {
                // i is captured by the callback below, and it still points at the same token
                // because nothing else shrinks the list while the burn is awaited.
                int i = burnList.Count - 1; // we are going to remove from the end of list
                int tokenID = burnList[i];
                Debug.Log($"Burn attempt on {burnList[i]} count: {burnList.Count}");
                // Waits for this burn's outcome, so one burn of a token is in flight at a time.
                yield return BurnCardRoutine(tokenID, (bool success) => {
                    if(success)
                        burnList.RemoveAt(i);
                });
                yield return new WaitForSeconds(1);
            }
            // The match entry is dropped only once its list is empty, and the change is then
            // persisted.
            Static.BurnLists.Remove(matchID);
            Storage.saveBurnCards();
            callback(true);
            yield break;
        }
        // A match with no burn list reports false straight away.
        callback(false);
        yield return null;
    }

    /// <summary>
    /// Check finished matches to remove cards from them
    /// </summary>
    public static void CheckMatchesToBurnCards()
    {
        foreach(var matchid in Static.BurnLists.Keys)
        {
            // Only ABORTED or COMPLETE matches trigger burning; for any other status the list
            // stays in place for a later check.
            Static.routines.StartCoroutine(ServerManager.GetMatchData(matchid, (match) => {
                Debug.Log($"Check to burn cards for {matchid} - status {match.status}");
                switch(match.status)
                {
                    case RSBE.MATCH_STATUS.ABORTED:
                    case RSBE.MATCH_STATUS.COMPLETE:
                        BurnCardsForMatch(matchid, (success) => {
                            if(success == true)
                                Debug.Log($"Burned cards for {matchid} success");
                            else
                                Debug.LogError($"Burn cards failed for {matchid}");
                        });
                        break;
                    default:
                        break;
                }
            }));
        }
    }
}
}
