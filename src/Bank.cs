/*
 * Keeps the player's coin balance and saves it to PlayerPrefs as a Base64 BinaryFormatter blob
 * after every change. Coins come in from store purchases and from a lottery run after a rewarded
 * ad is fully watched, and Take removes them. Every change raises the static BankCashFlow event so
 * that listeners can redraw the balance. Deposits reach listeners one second late through a
 * coroutine, while withdrawals reach them at once. Ad outcomes are passed on through OnAdFinished
 * together with the current AdShowMode.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;




public class Bank:MahjongObject
{
    public static Bank instance;
    private ShowOptions options = new ShowOptions();
    [Range(1, 10)]
    public int LotteryRange;
    public int Cash { get; private set; }
    public enum AdMode { Normal, Shuffle };
    public AdMode AdShowMode;

    public delegate void AdResults(ShowResult shr,AdMode adm);
    public static event AdResults OnAdFinished;

    public delegate void BankOperation(object sender,int Cash,bool VFX);
    public static event BankOperation BankCashFlow;
    public static event BankOperation ShuffleAd;

    string[] itemsString = new string[] { "20 coins", "45 coins", "100 coins" };

    

    public override void Start()
    {
        base.Start();
        // The balance is loaded before the event fires, so listeners get the stored value. It is
        // sent with VFX false so no effect plays at startup.
        Load();
        if (BankCashFlow != null)
            BankCashFlow(this, this.Cash, false);
    }

    /// <summary>
    /// The balance is saved before anyone is told. With no subscribers the notification is skipped;
    /// otherwise it arrives after the one-second wait in ShowCoinsFX.
    /// </summary>
    public void Put(int count,bool VFX)
    {
        Cash += count;
        Save();
        if (BankCashFlow != null)
            StartCoroutine(ShowCoinsFX(VFX));
        
    }
    public void Put(Product product)
    {
        string item="";
        // Maps a store product id to a coin amount. An id that matches none of the three cases
        // adds nothing, but the dialog below still appears with an empty item text.
        switch (product.definition.id)
        {
            case "20.coins":
                item = itemsString[0];
                Log.info("20 purchased");
                Put(20,true);
                break;
            case "45.coins":
                item = itemsString[1];
                Log.info("45 purchased");
                Put(45,true);
                break;
            case "100.coins":
                item = itemsString[2];
                Log.info("100 purchased");
                Put(100,true);
                break;
        }
        UiManager.ShowInfoDialog("Item purchased!\n" + item + " added");
        
    }
    public void BuyClick(string id)
    {
        Analytics.IapButtonClick(id);
    }
    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        UiManager.ShowInfoDialog("Purchase failed!\n" + product.definition.id);
        Analytics.IapButtonCancel(product.definition.id);
    }

    IEnumerator ShowCoinsFX(bool VFX)
    { 
        yield return new WaitForSeconds(1f);
        if (BankCashFlow != null)
            BankCashFlow(this, this.Cash, VFX);
    }

    public void Lottery()
    {
        
            // The int overload of Random.Range leaves out its upper bound, so the prize runs from
            // the world index plus one up to 3. World 0 gives 1 to 3 coins; world 2 always gives
            // 3.
            int count = Config.SelectedWorld + 1;
            UiManager.ShowDialog(3);
            var coins = UnityEngine.Random.Range(count, 4);
            UiManager.Dialogs[3].GetComponent<WinCoins>().Play(coins);
           
            Put(coins,false);
    }

    public bool Take(int count,object sender)
    {
        // A withdrawal larger than the balance changes nothing and returns false. An exact match
        // brings the balance to zero.
        if (count <= Cash)
        {
            Cash -= count;
            Save();
            if (BankCashFlow!=null)
                BankCashFlow(sender,this.Cash, true);
            return true;
        }
        else return false;
    }

    public void Save()
    {
        var ms = new MemoryStream();
        var bf = new BinaryFormatter();
        bf.Serialize(ms, Cash);
        var saveString = Convert.ToBase64String(ms.ToArray());
        PlayerPrefs.SetString("BankVault", saveString);

        Log.info(string.Format("BankReserve Saved,lenght: {0}, count: {1}",ms.Length, saveString.Length));
    }

    public bool Load()
    {
        var bf = new BinaryFormatter();
        var stringToRead = PlayerPrefs.GetString("BankVault");
        // An empty string means nothing has been saved yet. Cash then keeps its current value and
        // the method returns false.
        if (stringToRead != string.Empty)
        {
            var ms = new MemoryStream(Convert.FromBase64String(stringToRead));
            Cash = (int)bf.Deserialize(ms);
            return true;
        }
        else return false;
        
    }

   

    public void Reset()
    {
        // Clearing the key makes Load return false without touching Cash, so the explicit zero
        // below is what resets the balance in memory.
        PlayerPrefs.SetString("BankVault", "");
        Load();
        Cash = 0;
    }

    public void ShowRewardedAd()
    {
        if (Advertisement.IsReady("rewardedVideo"))
        {
            options.resultCallback = HandleShowResult;
            Advertisement.Show("rewardedVideo", options);
        }
        else
        {
            UiManager.ShowInfoDialog("Advertisement Not Ready!\r\nCheck Internet Connection");
        }
    }

   
    void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Analytics.PlayAd(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name,this.Cash);
                Log.info("The ad was successfully shown.");
                // Only a finished view pays out. Skipped or failed views still reach OnAdFinished
                // below but award nothing.
                Lottery();
                break;
            case ShowResult.Skipped:
                Log.info("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Log.error("The ad failed to be shown.");
                break;
        }
        if (OnAdFinished != null)
            OnAdFinished(result,AdShowMode);
    }
   
}
