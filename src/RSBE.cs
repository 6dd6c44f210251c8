/*
 * Shared rules and lookup helpers for the rock-paper-scissors game, with no instance state. The
 * enums name card types, sides, round outcomes, match states, match kinds and auction kinds. The
 * static methods map these values to and from strings and the integers 1 to 3, and DecideRound
 * judges one round from two card types. The mutable static fields are shared through the class
 * itself, so every caller sees and changes the same values.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Text;
using UnityEngine;
using Newtonsoft.Json;
using TMPro;
using Roshambo;
using Roshambo.Scripts.Gameplay;

/*
 * ===================== [ Roshambo BackEnd RSBE Utilities ] =====================
 * General Toolkit and declarations for use throughout the game
*/
public class RSBE {
    /// <summary>
    /// Only ROCK, PAPER and SCISSORS pass through the converters below; NONE and STAR reach each
    /// converter's default branch.
    /// </summary>
    public enum TYPE {
        NONE,
        ROCK,
        PAPER,
        SCISSORS,
        STAR,
    }

    public enum SIDE {
        PLAYER,
        OPPONENT,
    }

    public enum DECISION {
        NONE,
        WIN,
        LOSE,
        DRAW,
    }
    public enum MATCH_STATUS {
        WAITING,
        SETUP,
        ACTIVE,
        ABORTED,
        BETWEEN_ROUNDS,
        COMPLETE,
        NONE,
    }

    public enum MATCH_TYPE {
        SHORT,
        LONG,
        PUBLIC, // Not implemented
        PRIVATE,// Not implemented
    }
    public enum MATCH_RULE {
        WINER_TAKES_ALL,
    }

    public enum MATCH_ENDGAME {
        ALL_CARDS,
        ROUNDS,
    }

    public enum AUCTION {
        SPONSORED,
        UNSPONSORED,
    }

    public static bool matchState;
    public static float RoundLength;
    public static string serverURL = "";
    public static bool playerPlaced = false;
    public static bool opponentPlaced = false;
    public static float matchTimeStart = 0f;
    public static int PASSWORD_MIN_LENGTH = 5;
    /// <summary>
    /// Index for index, this matches CardTypes, and it keeps the singular "SCISSOR" that TypeToName
    /// and NameToType use.
    /// </summary>
    public static string[] CardStringTypes = new string[] { "ROCK", "PAPER", "SCISSOR" };
    public static TYPE[] CardTypes = new TYPE[] { TYPE.ROCK, TYPE.PAPER, TYPE.SCISSORS };

    // Convert RSBE.TYPE to a string name
    public static string TypeToName(TYPE type) {
        // NONE and STAR log a message and give an empty string, not an error value.
        switch (type) {
            case TYPE.ROCK: return "ROCK";
            case TYPE.PAPER: return "PAPER";
            case TYPE.SCISSORS: return "SCISSOR";
            default:
                Debug.Log("Invaild Type for Name");
                return "";
        }
    }

    // Convert a string name to a RSBE.TYPE (Card Type, otherwise known as a "Card")
    public static TYPE NameToType(string cardType) {
        // Matching is exact and case-sensitive: "SCISSORS" or "rock" log an error and return
        // TYPE.NONE.
        switch (cardType) {
            case "ROCK": return TYPE.ROCK;
            case "PAPER": return TYPE.PAPER;
            case "SCISSOR": return TYPE.SCISSORS;
            default:
                Debug.LogError("Invaild Card Type String " + cardType + " not recognized.");
                return TYPE.NONE;

        }
    }

    // Convert match status string to a MATCH_STATUS object
    public static MATCH_STATUS StringToStatus(string status) {
        // The cases differ in letter case on purpose ("COMPLETED" upper case, "aborted" either
        // way). Any other text, such as "setup", or a null string falls to NONE.
        switch (status) {
            case "waiting": return MATCH_STATUS.WAITING;
            case "active": return MATCH_STATUS.ACTIVE;
            case "COMPLETED": return MATCH_STATUS.COMPLETE;
            case "aborted":
            case "Aborted":
                return MATCH_STATUS.ABORTED;
            default:
                return MATCH_STATUS.NONE;
        }
    }

    // Pick a random RSBE.TYPE among rock, paper and scissors
    public static TYPE RandomCardType() {
        TYPE[] types = new TYPE[] { TYPE.ROCK, TYPE.PAPER, TYPE.SCISSORS };
        // Unity's integer Range excludes its upper bound, so random is 0, 1 or 2 and always a
        // valid index.
        int random = UnityEngine.Random.Range(0, 3);
        return types[random];
    }

    internal static BigInteger AuctionTypeToInt(AUCTION auctionType) {
        // SPONSORED maps to 0 and every other value maps to 1.
        return auctionType == AUCTION.SPONSORED ? 0 : 1;
    }

    /// <summary>
    /// The result depends only on type: SHORT gives "Short " with a trailing space, LONG gives
    /// "Long ", and any other type gives an empty string.
    /// </summary>
    public static string MatchTypeAndRulesString(MATCH_TYPE type, List<MATCH_RULE> rules) {
        StringBuilder Name = new StringBuilder();
        switch (type) {
            case MATCH_TYPE.SHORT: Name.Append("Short "); break;
            case MATCH_TYPE.LONG: Name.Append("Long "); break;
        }


        return Name.ToString();
    }
    internal static string MatchTypeToString(MATCH_TYPE type) {
        switch (type) {
            case MATCH_TYPE.SHORT: return "short";
            case MATCH_TYPE.LONG: return "long";
            default:
                return "invalid";
        }
    }

    // card deck size is 9 in the RSBE game
    public static int cardGridSize = 9;

    /// <summary>
    /// The order of checks decides the edge cases. Equality comes first, so NONE against NONE is a
    /// DRAW. After that, a missing move loses to any card.
    /// </summary>
    internal static DECISION DecideRound(TYPE clientMove, TYPE opponentMove) {
        if (clientMove == opponentMove) {
            return DECISION.DRAW;
        }

        if (clientMove == TYPE.NONE) {
            return DECISION.LOSE;
        }

        if (opponentMove == TYPE.NONE) {
            return DECISION.WIN;
        }

        // Each card beats exactly one other card and loses to anything else. For example, PAPER
        // against ROCK returns WIN, and PAPER against SCISSORS returns LOSE.
        switch (clientMove) {
            case TYPE.ROCK:
                if (opponentMove == TYPE.SCISSORS) return DECISION.WIN;
                else return DECISION.LOSE;
            case TYPE.PAPER:
                if (opponentMove == TYPE.ROCK) return DECISION.WIN;
                else return DECISION.LOSE;
            case TYPE.SCISSORS:
                if (opponentMove == TYPE.PAPER) return DECISION.WIN;
                else return DECISION.LOSE;
        }

        // This is reached only when clientMove is STAR and the two moves differ.
        return DECISION.NONE;
    }

    /// <summary>
    /// This is the inverse of IntToType: ROCK is 1, PAPER 2 and SCISSORS 3. Any other type gives -1
    /// after logging an error.
    /// </summary>
    internal static int TypeToInt(TYPE type) {
        switch(type) {
            case TYPE.ROCK:     return 1;
            case TYPE.PAPER:    return 2;
            case TYPE.SCISSORS: return 3;
            default:
                Debug.LogError("Invaild RSBE Type: TypeToInt(type)");
                return -1;
        }
    }
    /// <summary>
    /// Storage uses this to read back stored moves. A stored -1 logs an error here and comes back
    /// as NONE.
    /// </summary>
    internal static TYPE IntToType(int type) {
        switch (type) {
            case 1: return TYPE.ROCK;
            case 2: return TYPE.PAPER;
            case 3: return TYPE.SCISSORS;
            default:
                Debug.LogError("Invaild RSBE Int: InToType(type)");
                return TYPE.NONE;
        }
    }
}
