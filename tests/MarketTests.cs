/*
 * Drives the marketplace, minting, card-debt and profile screens from start to finish against
 * GameServer and EthNode. Each test sets up server or chain state, signs a player in, and builds
 * the scene's screen through an OnLoad hook. It then calls the screen's public handlers and pumps
 * frames with RunUntil and RunFor until the asynchronous result shows. The class belongs to the
 * shared "Game" collection and changes static state in place: listings, EthNode balances and mint
 * counts, Static.playerData and CardFunctions' node URL. Tests restore that state themselves where
 * later steps depend on it.
 */
using System;
using System.Linq;
using Roshambo.Blockchain;
using Roshambo.Scripts.Gameplay;
using ServerStandIn;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static GameFixture;

[Collection("Game")]
public class MarketTests
{
    /// <summary>
    /// Signs the user in, loads the scene and returns the screen built for it, with optional wiring
    /// of serialized fields. The OnLoad hook is set before LoadScene so the build runs when the
    /// scene arrives, and the wait also requires the screen to be non-null. The extra 0.1 s lets
    /// the new objects run their start-up code before the caller asserts.
    /// </summary>
    static T SignInAt<T>(User user, string scene, Action<T, GameObject> wire = null) where T : MonoBehaviour
    {
        T screen = null;
        OnLoad[scene] = () => screen = Scenes.Build(scene, wire);
        SignIn(user);
        SceneManager.LoadScene(scene);
        RunUntil(() => ActiveScene == scene && screen != null);
        RunFor(0.1);
        return screen;
    }

    /// <summary>
    /// Reads a legacy UnityEngine.UI.Text field by name, whereas Scenes.Text serves the other text
    /// fields these tests read.
    /// </summary>
    static string Text(object target, string field) => Scenes.Field<UnityEngine.UI.Text>(target, field).text;

    [Fact]
    public void CounterShowsSupplyLessMintedPerTypeInThousandsAboveOneThousand()
    {
        // Per type, supply is EachSupply less Minted: rock 10000-250=9750, paper 10000-9500=500,
        // scissors 10000-9000=1000, so Minted index 1 is rock, 2 paper and 3 scissors.
        EthNode.EachSupply = 10000;
        EthNode.Minted[1] = 250;
        EthNode.Minted[2] = 9500;
        EthNode.Minted[3] = 9000;
        StartGame();
        var counter = Scenes.Build<Counter>("Counter");
        // Supply arrives asynchronously, so the counter is only updated once all three cached
        // totals match.
        RunUntil(() => CardFunctions.getTotalSupply(RSBE.TYPE.PAPER) == 500 && CardFunctions.getTotalSupply(RSBE.TYPE.ROCK) == 9750
            && CardFunctions.getTotalSupply(RSBE.TYPE.SCISSORS) == 1000, 5, "supply");
        counter.UpdateCounter();
        // 9750 shows as "9k", truncated to whole thousands, while exactly 1000 stays "1000", so
        // abbreviation starts only above one thousand.
        Assert.Equal("9k", Text(counter, "rockCount"));
        Assert.Equal("500", Text(counter, "paperCount"));
        Assert.Equal("1000", Text(counter, "scissorCount"));

        // The counter is disabled while supply changes to 10000-9800=200 and re-enabled without
        // calling UpdateCounter, so enabling alone must refresh the text.
        counter.gameObject.SetActive(false);
        EthNode.Minted[1] = 9800;
        CardFunctions.UpdateSupply();
        RunUntil(() => CardFunctions.getTotalSupply(RSBE.TYPE.ROCK) == 200, 5, "new supply");
        counter.gameObject.SetActive(true);
        Assert.Equal("200", Text(counter, "rockCount"));

        // Points the private static node URL at a closed local port, runs one rock supply query to
        // completion, then restores the URL. The failed query must be given up within 5 s and must
        // leave the cached rock supply at 200.
        var url = typeof(CardFunctions).GetField("_url", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
        var node = url.GetValue(null);
        url.SetValue(null, "http://127.0.0.1:1");
        var update = CardFunctions.UpdateSupply(RSBE.TYPE.ROCK);
        RunUntil(() => !update.MoveNext(), 5, "failed supply query given up");
        url.SetValue(null, node);
        Assert.Equal(200, CardFunctions.getTotalSupply(RSBE.TYPE.ROCK));
    }

    [Fact]
    public void MarketplaceScreensSwitchAndBackLeavesForGameMenuOrCardDebt()
    {
        var market = SignInAt<MarketplaceController>(NewPlayer(Unique("mo")), "MarketPlace");
        GameObject Screen(string name) => Scenes.Field<GameObject>(market, name);
        // For each of buy, sell and mint, its screen must replace home, and Back must return to
        // home and hide that screen again.
        foreach (var (open, screen) in new (Action, string)[] { (market.BuyPressed, "buying"), (market.SellPressed, "selling"), (market.BuyNewPressed, "mint") })
        {
            open();
            Assert.True(Screen(screen).activeSelf);
            Assert.False(Screen("home").activeSelf);
            market.BackButtonPressed();
            Assert.True(Screen("home").activeSelf);
            Assert.False(Screen(screen).activeSelf);
        }
        // Back pressed while already on home leaves the scene: to CardDebtManager while the player
        // owes any card debt, otherwise to GameMenu.
        Static.playerData.cardDebt = 1;
        market.BackButtonPressed();
        RunUntil(() => ActiveScene == "CardDebtManager");
        Static.playerData.cardDebt = 0;
        market.BackButtonPressed();
        RunUntil(() => ActiveScene == "GameMenu");
    }

    [Fact]
    public void BuyScreenListsEachOfferShowsItsDetailsAndTheWalletBalance()
    {
        var user = NewPlayer(Unique("pia"));
        var seller = ServerUser(Unique("sal"));
        int card = seller.cards["PAPER"][1];
        // Listings are changed under GameServer.Lock, which guards server state shared with the
        // request handling. Clearing them first makes these two offers the only rows.
        lock (GameServer.Lock)
        {
            GameServer.Listings.Clear();
            GameServer.Listings.Add(new() { ["token_id"] = card, ["token_type"] = "PAPER", ["seller"] = seller.publickey, ["current_bid"] = 700, ["bid_count"] = 2 });
            GameServer.Listings.Add(new() { ["token_id"] = 99, ["token_type"] = "ROCK", ["seller"] = "0xabc", ["current_bid"] = 100, ["bid_count"] = 0 });
        }
        // The listing row prefab and a detail card placed under the scene root are wired in before
        // the screen starts.
        var buy = SignInAt<BuyP2PController>(user, "BuyP2P", (c, root) =>
        {
            Scenes.Wire(c, "prefabListing", Scenes.Prefab<MarketListing>("MarketListing").gameObject);
            Scenes.Wire(c, "detailCard", UnityEngine.Object.Instantiate(Scenes.CardPrefab(), root.transform));
        });
        var content = Scenes.Field<GameObject>(buy, "listingsScrollContent");
        RunUntil(() => content.GetComponentsInChildren<MarketListing>().Length == 2);
        // The wallet balance is fetched separately from the listings, so it gets its own wait.
        RunUntil(() => Scenes.Text(buy, "balance") == "WALLET: 10");
        Assert.Equal(Lang.Say("p2p_buy_nothing_selected"), Scenes.Text(buy, "details"));
        // The first row matches the first listing added, so rows keep server order.
        var row = content.GetComponentsInChildren<MarketListing>()[0];
        Assert.Equal(seller.publickey, Scenes.Text(row, "sellerText"));
        Assert.Equal("PAPER", Scenes.Text(row, "typeText"));
        Assert.Equal("700", Scenes.Text(row, "bidText"));
        row.OnViewPressed();
        Assert.True(Scenes.Field<GameObject>(buy, "detailUI").activeSelf);
        // The detail text is one "LABEL: value" line per field, each ending in a newline,
        // including the last.
        Assert.Equal($"TYPE: PAPER\nID: {card}\nCURRENT BID: 700\nBIDS: 2\n", Scenes.Text(buy, "details"));
        Assert.Equal(card, Scenes.Field<Card>(buy, "detailCard").data.id);
    }

    [Fact]
    public void MintingAsksToConfirmBuysACardThatReachesTheStockThenMakesTheNextWait()
    {
        var user = NewPlayer(Unique("max"));
        var mint = SignInAt<MintController>(user, "Mint", (c, root) => Scenes.Wire(c, "cardSelector", Scenes.Selector(root)));
        var selector = Scenes.Field<CardSelector>(mint, "cardSelector");
        // Lets the screen finish its start-up queries before checking that no purchase is reported
        // pending.
        RunFor(0.6);
        Assert.DoesNotContain(Lang.Say("purchase_pending"), Scenes.Text(mint, "info"));
        // Token 3 is scissors. In this modal the second choice declines, and the modal must then
        // be closed.
        mint.OnTokenPressed(3);
        Scenes.Choose(2);
        Assert.False(Scenes.ModalOpen);

        // Zeroes the player's chain balance through EthNode's private dictionary, keyed by the
        // lowercased address, so a confirmed mint must fail. The balance is restored afterwards
        // for the real mint.
        var balances = (System.Collections.Generic.Dictionary<string, System.Numerics.BigInteger>)typeof(EthNode)
            .GetField("balances", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);
        lock (GameServer.Lock) balances[user.publickey.ToLowerInvariant()] = 0;
        mint.OnTokenPressed(3);
        Scenes.Choose(1);
        // Waits for either outcome so a wrong success fails the assertion rather than timing out.
        // The further 1.2 s checks that the error message stays and the progress panel is hidden.
        RunUntil(() => Scenes.ModalMessage == Lang.Say("mint_error") || Scenes.ModalHeader == Lang.Say("minted_confirmed_header"), 5, "outcome");
        RunFor(1.2);
        Assert.Equal(Lang.Say("mint_error"), Scenes.ModalMessage);
        Assert.False(Scenes.Field<BlockchainProcess>(Static.modal, "blockchainProcess").gameObject.activeSelf);
        lock (GameServer.Lock) balances[user.publickey.ToLowerInvariant()] = EthNode.StartingBalance;

        int minted = EthNode.Minted[3];
        mint.OnTokenPressed(3);
        Assert.Equal(Lang.Say("BUY TOKEN"), Scenes.ModalHeader);
        Scenes.Choose(1);
        RunUntil(() => Scenes.ModalHeader == Lang.Say("minted_confirmed_header"), 5, "minted");
        // A successful mint gives the player a fourth scissors card (server key "SCISSOR"), adds
        // one to the chain's scissors mint count and charges exactly cardPrice.
        Assert.Equal(4, user.cards["SCISSOR"].Count);
        Assert.Equal(minted + 1, EthNode.Minted[3]);
        Assert.Equal(EthNode.StartingBalance - MarketFunctions.cardPrice, EthNode.BalanceOf(user.publickey));
        RunUntil(() => Scenes.Text(selector, "ScissorsCount") == "4", 5, "new card in stock");

        // A second mint right after the first is refused with a wait message followed by " : " and
        // a remaining time, and no rock card is added.
        mint.OnTokenPressed(1);
        Assert.StartsWith(Lang.Say("wait_minting") + " : ", Scenes.ModalMessage);
        Assert.Equal(3, user.cards["ROCK"].Count);
    }

    [Fact]
    public void OfferingACardAtAuctionListsIt()
    {
        var user = NewPlayer(Unique("oli"));
        SignIn(user);
        int card = user.cards["ROCK"][2];
        bool? listed = null;
        // Lists the player's third rock card for 300 as an unsponsored auction. The callback
        // reports success.
        MarketFunctions.PutTokenForAuction(card, 300, RSBE.AUCTION.UNSPONSORED, ok => listed = ok);
        RunUntil(() => listed != null, 5, "enlist");
        Assert.True(listed);
        var listing = GameServer.Listings.Last();
        Assert.Equal(card, listing["token_id"]);
        Assert.Equal(300, listing["current_bid"]);
        // The server records UNSPONSORED as auction_type 1 and stores the seller address in
        // lowercase.
        Assert.Equal(1, listing["auction_type"]);
        Assert.Equal(user.publickey.ToLowerInvariant(), listing["seller"]);
    }

    [Fact]
    public void CardDebtIsPaidByDroppingCardsAndBurningThemOnConfirmWhileCancelReturnsThem()
    {
        var user = NewPlayer(Unique("deb"));
        // With a debt of 2 set on the server before sign-in, sign-in itself goes to
        // CardDebtManager, so no LoadScene is needed here.
        lock (GameServer.Lock) user.cardDebt = 2;
        CardDebtController debt = null;
        OnLoad["CardDebtManager"] = () => debt = Scenes.Build<CardDebtController>("CardDebtManager", (c, root) => Scenes.Wire(c, "cardSelector", Scenes.Selector(root)));
        OnLoad["GameMenu"] = () => Scenes.BuildGameMenu();
        SignIn(user);
        RunUntil(() => ActiveScene == "CardDebtManager" && debt != null);
        RunFor(0.1);
        var selector = Scenes.Field<CardSelector>(debt, "cardSelector");
        var zone = Scenes.Field<DropZone>(debt, "dropZone");
        // Hovering the drop zone once makes every later mouse-up on the controller a drop onto it.
        zone.SendMessage("OnMouseEnter");
        void Drop(RSBE.TYPE type)
        {
            selector.StartDrag(type);
            debt.SendMessage("OnMouseUp");
        }
        // Dropping takes a rock out of local stock (3 to 2) and lists it. The second drop reaches
        // the debt of 2 and asks for confirmation.
        Drop(RSBE.TYPE.ROCK);
        Assert.Equal(2, Static.playerData.stock[RSBE.TYPE.ROCK].Count);
        Assert.Contains("ROCK id: ", Scenes.Text(debt, "cardList"));
        Drop(RSBE.TYPE.PAPER);
        Assert.Equal(Lang.Say("ConfirmSettle_Header"), Scenes.ModalHeader);
        // In this modal the first choice cancels: the modal closes and both dropped cards go back
        // to stock.
        Scenes.Choose(1);
        Assert.False(Scenes.ModalOpen);
        RunUntil(() => Static.playerData.stock[RSBE.TYPE.ROCK].Count == 3 && Static.playerData.stock[RSBE.TYPE.PAPER].Count == 3);

        // Records the first stock ids because a drop takes the first card of a type. After
        // confirming with the second choice, those two ids must be burned from the player's server
        // cards and the debt cleared.
        int rock = Static.playerData.stock[RSBE.TYPE.ROCK][0].id, paper = Static.playerData.stock[RSBE.TYPE.PAPER][0].id;
        Drop(RSBE.TYPE.ROCK);
        Drop(RSBE.TYPE.PAPER);
        Scenes.Choose(2);
        RunUntil(() => ActiveScene == "GameMenu", 10, "debt settled");
        Assert.Equal(0, user.cardDebt);
        Assert.DoesNotContain(rock, user.cards["ROCK"]);
        Assert.DoesNotContain(paper, user.cards["PAPER"]);
        // On an empty stock, RemoveFirstCard returns a no-card marker.
        Static.playerData.stock[RSBE.TYPE.ROCK].Clear();
        Assert.True(Static.playerData.RemoveFirstCard(RSBE.TYPE.ROCK).isNoCard);
    }

    [Fact]
    public void ProfileShowsThePlayerKeysAfterThePasswordCopiesTheAddressReplenishesTransfersAndSigns()
    {
        var user = NewPlayer(Unique("pro"));
        var profile = SignInAt<Profile>(user, "Profile", (c, root) => Scenes.Wire(c, "clipboardPrefab", Scenes.ClipboardNotice()));
        Assert.Equal(user.username, Scenes.Text(profile, "username"));
        Assert.Equal(user.email, Scenes.Text(profile, "email"));
        Assert.Equal(user.publickey, Scenes.Field<TMP_InputField>(profile, "pubAddress").text);
        // Balance and stars load asynchronously after the screen starts.
        RunUntil(() => Scenes.Text(profile, "balance") == "10" && Scenes.Text(profile, "stars") == "5");

        // The key viewer lives on the shared modal. A wrong password leaves the private key empty
        // and puts the failure text plus the username in the placeholder.
        profile.ViewKeys();
        var keys = Scenes.Field<KeyOutputManager>(Static.modal, "KeyOutput");
        Assert.True(keys.isOpen);
        Scenes.Type(keys, "password", "wrong-password");
        keys.RevealPressed();
        RunUntil(() => Scenes.Text(keys, "placeholder") == Lang.Say("password_fail") + user.username);
        Assert.Equal("", Scenes.Field<TMP_InputField>(keys, "privateKey").text);
        // The password this test expects is "secret" followed by the username. Revealing then
        // shows the signed-in private key and the public address.
        Scenes.Type(keys, "password", "secret" + user.username);
        keys.RevealPressed();
        RunUntil(() => Scenes.Field<TMP_InputField>(keys, "privateKey").text == Static.PrivateKey);
        Assert.Equal(user.publickey, Scenes.Field<TMP_InputField>(keys, "publicKey").text);

        profile.ClickOnPublicKey();
        Assert.Equal(user.publickey, UTools.Clipboard);

        profile.TestTransfer();
        RunUntil(() => user.stars == 4, 5, "star transfer");

        // Marks every owned card as used so replenishing is allowed. The rock count must then be
        // twice the starting count per type.
        lock (GameServer.Lock) user.usedCards.AddRange(user.cards.Values.SelectMany(c => c));
        profile.TestReplenish();
        RunUntil(() => Scenes.ModalHeader == Lang.Say("ReplenishedHeader"), 5, "replenish");
        Assert.Equal(2 * GameServer.StartingCardsPerType, user.cards["ROCK"].Count);

        // Captures the log of an offline-signed transaction: the signed payload must be at least
        // 100 hex characters and the predicted hash exactly 64 (32 bytes).
        var log = Logged(() => OfflineSigning.Transaction().Wait());
        Assert.Matches("Signed transaction .* is: [0-9a-f]{100,}", log);
        Assert.Matches("Predicted transaction hash: [0-9a-f]{64}", log);
    }
}
