/*
 * Shows the player's mailbox as a list panel and a detail panel under the same root. Start asks
 * the server for mail and rebuilds the list in initList once it answers. Rows are named by mail
 * id, so clickMail, deleteMail and the grid lookups use that name to find the stored mail again.
 * Mail status moves from 0 to 1 when a mail is first opened, and to 2 once its attachment is
 * claimed or turns out empty. Claiming runs through cashInGift, which adds the rewards to
 * Swordman.Instance before the claim is sent to the server.
 */
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;


public class MailList : MonoBehaviour
{
    /// <summary>
    /// Root transform that every panel path below is searched from; it is set in Start, so the
    /// other methods assume Start has run.
    /// </summary>
    private Transform _boxPanel = null;
    /// <summary>
    /// Id of the mail open in the detail panel; 0 means none, and deleteMail and receive return
    /// early in that case.
    /// </summary>
    private int _mailId = 0;
    /// <summary>
    /// True while the list panel is showing. close uses it to choose between closing the window and
    /// going back to the list.
    /// </summary>
    private bool _boxShow = false;

    private void Awake () {
        gameObject.name = "MailBox";
        ApplicationInit.Init();
    }

    // Use this for initialization
    void Start () {
        // Cached before the request is sent, because the initList callback searches from it.
        _boxPanel = gameObject.transform;
        //处理邮件
        TelsavanSocket.SendSingleMessage(gameObject, UserCommand.MailInfo(), initList);
    }
    
    private void initList()
    {
        //清理过期邮件
        MailDao.removeExpired();
        // The counter is cleared here, when the full list is drawn.
        Swordman.Instance.MailCount = 0;
        UIGrid grid = _boxPanel.Find("Mail/List/View/Grid").GetComponent<UIGrid>();
        List<Transform> children = grid.GetChildList();
        // Destroy only takes effect at the end of the frame, so the grid is told to reposition
        // again after the new rows are added.
        foreach (Transform child in children)
        {
            Destroy(child.gameObject);
        }
        grid.repositionNow = true;
        Dictionary<string, Mail> mails = MailDao.getList();
        // A null or empty store shows the empty-list placeholder and hides the list-wide button.
        if (mails == null || mails.Count == 0)
        {
            _boxPanel.Find("Mail/List/Null").gameObject.SetActive(true);
            _boxPanel.Find("Mail/List/ButtonOut").gameObject.SetActive(false);
        }
        else
        {
            _boxPanel.Find("Mail/List/Null").gameObject.SetActive(false);
            _boxPanel.Find("Mail/List/ButtonOut").gameObject.SetActive(true);
            foreach (KeyValuePair<string, Mail> mail in mails)
            {
                GameObject mailItem = UILoader.load("Prefab/MailList", grid.gameObject);
                // The row name is the mail id; clickMail parses it back with int.Parse, and
                // deleteMail finds the row by the path Grid/<id>.
                mailItem.name = mail.Value.id.ToString();
                mailItem.transform.Find("icon").GetComponent<UI2DSprite>().sprite2D = SpriteUtil.GetSprite("Item/" + mail.Value.icon);
                mailItem.transform.Find("title").GetComponent<UILabel>().text = mail.Value.title;
                mailItem.transform.Find("author").GetComponent<UILabel>().text = mail.Value.from;
                // Days left out of 30, using integer division of elapsed seconds by 86400. A mail
                // sent 3 days and 5 hours ago gives 30 - 3 = 27.
                mailItem.transform.Find("expire").GetComponent<UILabel>().text = (30 - (Global.getTimestamp() - mail.Value.send) / (60 * 60 * 24)) + "天";
                mailItem.transform.Find("send").GetComponent<UILabel>().text = Global.getTimeData(mail.Value.send);
                // Any status other than 0 swaps the row to the "chen" background, the same sprite
                // clickMail sets when a mail is first opened.
                if (mail.Value.status != 0)
                {
                    mailItem.transform.Find("bg").gameObject.GetComponent<UISprite>().spriteName = "chen";
                }
                mailItem.GetComponent<MailClick>().go = mailItem;
            }
        }
        grid.repositionNow = true;
        // The list panel is brought forward only if the detail panel is showing.
        if (!_boxShow)
        {
            showBox();
        }
    }

    public void showBox()
    {
        _boxPanel.Find("Mail/List").gameObject.SetActive(true);
        _boxPanel.Find("Mail/Info").gameObject.SetActive(false);
        _boxShow = true;
    }

    public void showInfo()
    {
        _boxPanel.Find("Mail/List").gameObject.SetActive(false);
        _boxPanel.Find("Mail/Info").gameObject.SetActive(true);
        _boxShow = false;
    }

    /// <summary>
    /// Clears the open mail id so deleteMail and receive do nothing until another mail is clicked.
    /// </summary>
    public void hideInfo()
    {
        _mailId = 0;
        showBox();
    }

    public void clickMail(GameObject go)
    {
        // The name is the mail id given to the row in initList.
        _mailId = int.Parse(go.name);
        Mail mail = MailDao.getInfo(_mailId);
        // Only used as the value passed to MailDao.setStatus in the branches below.
        int status = 2;
        _boxPanel.Find("Mail/Info/Title/Label").GetComponent<UILabel>().text = mail.title;
        _boxPanel.Find("Mail/Info/Detail/MailInfoScroll/MailInfoContent").GetComponent<UILabel>().text = mail.content;
        Vector3 position = _boxPanel.Find("Mail/Info/Detail/MailInfoScroll").position;
        // Puts the scroll view back to y = 0 so each mail opens at the top of its content.
        position.y = 0;
        _boxPanel.Find("Mail/Info/Detail/MailInfoScroll").position = position;
        // Status 2 means nothing is left to claim, so the claim button and all five attachment
        // slots are hidden.
        if (mail.status == 2)
        {
            _boxPanel.Find("Mail/Info/ButtonIn/gain").gameObject.SetActive(false);
            for (int i = 0; i < 5; i++)
            {
                _boxPanel.Find("Mail/Info/AttachList/Item" + i).gameObject.SetActive(false);
            }
        }
        else
        {
            // A first open moves the mail from 0 to 1 and updates the row background right away.
            if (mail.status == 0)
            {
                status = 1;
                go.transform.Find("bg").gameObject.GetComponent<UISprite>().spriteName = "chen";
                MailDao.setStatus(_mailId, status);
            }
            // The attachment is JSON holding an array at co.item, where each entry is an [id,
            // count] pair.
            if (!mail.attachment.Equals(string.Empty))
            {
                JsonData attachment = JsonMapper.ToObject(mail.attachment);
                JsonData co = attachment["co"];
                JsonData items = co["item"];
                int length = items.Count;
                // An attachment with no items counts as claimed, so the status goes straight to 2.
                if (length == 0)
                {
                    _boxPanel.Find("Mail/Info/ButtonIn/gain").gameObject.SetActive(false);
                    status = 2;
                    MailDao.setStatus(_mailId, status);
                    for (int i = 0; i < 5; i++)
                    {
                        GameObject itemObj = _boxPanel.Find("Mail/Info/AttachList/Item" + i).gameObject;
                        itemObj.SetActive(false);
                    }
                }
                else
                {
                    // There are five fixed slots. Entries after the fifth are not shown, while
                    // slots without an entry are hidden.
                    for (int i = 0; i < 5; i++)
                    {
                        GameObject itemObj = _boxPanel.Find("Mail/Info/AttachList/Item" + i).gameObject;
                        if (i < length)
                        {
                            //item or gear
                            int itemId = int.Parse(items[i][0].ToString());
                            //num
                            int nuber = int.Parse(items[i][1].ToString());
                            itemObj.SetActive(true);
                            // The id range picks how the icon is loaded. The first range always
                            // shows X1, while the second and third show the count from the pair.
                            if (itemId > 9999 && itemId < 23000)
                            {
                                Gear gear = GearDao.GetGearTemplateByID(itemId).ToGear();
                                itemObj.GetComponent<UI2DSprite>().sprite2D = SpriteUtil.GetSprite("Item/" + gear.Icon);
                                _boxPanel.Find("Mail/Info/AttachList/Item" + i + "/Label").gameObject.GetComponent<UILabel>().text = "X1";
                            }
                            else if (itemId > 29999 && itemId < 32000)
                            {
                                Gear gear = GearDao.GetGearTemplateByID(itemId).ToGear();
                                itemObj.GetComponent<UI2DSprite>().sprite2D = SpriteUtil.GetSprite("Item/" + gear.Icon);
                                _boxPanel.Find("Mail/Info/AttachList/Item" + i + "/Label").gameObject.GetComponent<UILabel>().text = "X" + nuber;
                            }
                            else if (itemId > 199 && itemId < 300)
                            {
                                itemObj.GetComponent<UI2DSprite>().sprite2D = SpriteUtil.GetSprite("Item/" + itemId);
                                _boxPanel.Find("Mail/Info/AttachList/Item" + i + "/Label").gameObject.GetComponent<UILabel>().text = "X" + nuber;
                            }
                            else if (itemId == 999)
                            {
                                itemObj.GetComponent<UI2DSprite>().sprite2D = SpriteUtil.GetSprite("Item/" + 999);
                                _boxPanel.Find("Mail/Info/AttachList/Item" + i + "/Label").gameObject.GetComponent<UILabel>().text = "X1";
                            }

                        }
                        else {
                            itemObj.SetActive(false);
                        }

                    }
                    // The claim button is shown only when at least one item was listed.
                    _boxPanel.Find("Mail/Info/ButtonIn/gain").gameObject.SetActive(true);

                }

            }
            else {
                _boxPanel.Find("Mail/Info/ButtonIn/gain").gameObject.SetActive(false);
                status = 2;
                MailDao.setStatus(_mailId, status);
            }
        }
        showInfo();
    }

    public void close()
    {
        // When the list is showing, the window closes. The alpha tween's finish callback destroys
        // it after both tweens have played back.
        if (_boxShow) {
            TweenScale ts = _boxPanel.Find("Mail").GetComponent<TweenScale>();
            TweenAlpha ta = _boxPanel.Find("Mail").GetComponent<TweenAlpha>();
            ta.SetOnFinished(exit);
            ts.PlayReverse();
            ta.PlayReverse();
        }
        else
        {
            // From the detail panel, closing only goes back to the list.
            showBox();
        }
    }

    private void exit () {
        Destroy(gameObject);
    }

    public void deleteMail()
    {
        if (_mailId <= 0)
            return;
        MailDao.delete(_mailId);
        // The row is found by its id name, the one set in initList.
        Destroy(_boxPanel.Find("Mail/List/View/Grid/" + _mailId).gameObject);
        _boxPanel.Find("Mail/List/View/Grid").GetComponent<UIGrid>().repositionNow = true;
        // The placeholder and list button are toggled from the stored count again, as in initList.
        if (MailDao.getMailCount() == 0)
        {
            _boxPanel.Find("Mail/List/Null").gameObject.SetActive(true);
            _boxPanel.Find("Mail/List/ButtonOut").gameObject.SetActive(false);
        }
        else
        {
            _boxPanel.Find("Mail/List/Null").gameObject.SetActive(false);
            _boxPanel.Find("Mail/List/ButtonOut").gameObject.SetActive(true);
        }
        hideInfo();
        TelsavanToast.MakeToast("删除邮件成功！", gameObject);
    }

    public void receive()
    {
        // Needs a mail opened through clickMail first, since hideInfo and deleteMail reset the id
        // to 0.
        if (_mailId <= 0)
            return;
        Mail mail = MailDao.getInfo(_mailId);
        JsonData attachment = JsonMapper.ToObject(mail.attachment);
        JsonData co = attachment["co"];
        JsonData items = co["item"];
        string text = string.Empty;
        // An item array that is empty or already used up gives a dialog instead of a claim.
        if (items.Count < 1)
        {
            text = "该附件已被兑换或不存在！";
            new UITips(gameObject).show("提示", text);
        }
        else
        {
            // Rewards go to the player before the status is saved and the server is told. The
            // reward array goes in the message with the mail's gift id.
            JsonData reward = cashInGift(items);
            MailDao.setStatus(_mailId, 2);
            //通知服务端发送玩家领取邮件奖励
            TelsavanSocket.SendMessageSilently(UserCommand.ReciveMail(mail.gift, reward));
            text = "附件兑换完成！";
            TelsavanToast.MakeToast(text, gameObject);
            // The slots and claim button are hidden here so the same attachment is not claimed
            // twice from this view.
            for (int i = 0; i < 5; i++)
            {
                _boxPanel.Find("Mail/Info/AttachList/Item" + i).gameObject.SetActive(false);
            }
            _boxPanel.Find("Mail/Info/ButtonIn/gain").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Adds each [id, count] entry to Swordman.Instance and builds the JSON array sent to the
    /// server. Only the first id range adds entries to that array, while the others change the
    /// player's values directly. For [[202,50]] the 202 case raises Coin by 50, and the array holds
    /// only the trailing " ".
    /// </summary>
    private JsonData cashInGift(JsonData items)
    {
        //提示获得物品
        JsonData reward = JsonMapper.ToObject<JsonData>("[]");
        for (int j = 0; j < items.Count; j++)
        {
            //item or gear
            int itemId = int.Parse(items[j][0].ToString());
            //num
            int nuber = int.Parse(items[j][1].ToString());
            if (itemId > 9999 && itemId < 23000)
            {
                // One gear per entry: the count in the pair is not used here.
                reward.Add(GearDao.GetGearTemplateByID(itemId).ToGear().ToCode());
            }
            else if (itemId > 29999 && itemId < 32000)
            {
                Swordman.Instance.AddJewellery("" + itemId, nuber);
            }
            else if (itemId > 199 && itemId < 300)
            {
                // Each id from 200 to 206 adds the count to one player value through
                // StringUtils.IncreaseIntValue. Other ids in that range are skipped.
                switch (itemId)
                {
                    case 200:
                        Swordman.Instance.Meridians = StringUtils.IncreaseIntValue(Swordman.Instance.Meridians, nuber);
                        break;
                    case 201:
                        Swordman.Instance.Transmigration = StringUtils.IncreaseIntValue(Swordman.Instance.Transmigration, nuber);
                        break;
                    case 202:
                        Swordman.Instance.Coin = StringUtils.IncreaseIntValue(Swordman.Instance.Coin, nuber);
                        break;
                    case 203:
                        Swordman.Instance.Power = StringUtils.IncreaseIntValue(Swordman.Instance.Power, nuber);
                        break;
                    case 204:
                        Swordman.Instance.Godpoint = StringUtils.IncreaseIntValue(Swordman.Instance.Godpoint, nuber);
                        break;
                    case 205:
                        Swordman.Instance.Cash = StringUtils.IncreaseIntValue(Swordman.Instance.Cash, nuber);
                        break;
                    case 206:
                        Swordman.Instance.BossCoin = StringUtils.IncreaseIntValue(Swordman.Instance.BossCoin, nuber);
                        break;    
                    default:
                        break;
                }
            }
            else if (itemId == 999)
            {
                Swordman.Instance.Pets.petList[2] = 1;
            }
        }
        //刷新面板
        GameMaster.BorcastGameMaster(GameMaster.MasterResponse.RefreshDashBoard);
        // Every returned array ends with this " " string, even when no gear was added.
        reward.Add(" ");
        print(reward.ToJson());
        return reward;
    }

    public void receiveAll()
    {
        // The id and content lists are read by the same index, so they must be the same length and
        // in the same order.
        List<string> attachmentIds = MailDao.getAllGift();
        List<string> attachmentContents = MailDao.getAllGiftContent();
        if (attachmentIds.Count > 0) {
            for (int i = 0; i < attachmentIds.Count; i++)
            {
                string attachmentId = attachmentIds[i];
                string attachmentContent = attachmentContents[i];
                JsonData attachment = JsonMapper.ToObject(attachmentContent);
                JsonData co = attachment["co"];
                JsonData items = co["item"];
                // Each cashInGift call also sends its own dashboard refresh broadcast.
                JsonData reward = cashInGift(items);
                TelsavanSocket.SendMessageSilently(UserCommand.ReciveMail(attachmentId, reward));
            }
        }
        // Unclaimed mail without a gift id is claimed as receive claims it, before
        // receiveAllFinish marks every mail claimed.
        foreach (Mail mail in MailDao.getList().Values)
        {
            // Mails with status 2 or an empty attachment are skipped here.
            if (mail.status != 2 && mail.gift == string.Empty && !mail.attachment.Equals(string.Empty))
            {
                TelsavanSocket.SendMessageSilently(UserCommand.ReciveMail(mail.gift, cashInGift(JsonMapper.ToObject(mail.attachment)["co"]["item"])));
            }
        }
        // Runs even when nothing was claimed, so every mail still ends up marked and redrawn as
        // read.
        receiveAllFinish();
    }

    public void receiveAllFinish()
    {
        MailDao.setAllReaded();
        UIGrid grid = _boxPanel.Find("Mail/List/View/Grid").GetComponent<UIGrid>();
        List<Transform> children = grid.GetChildList();
        foreach (Transform child in children)
        {
            // Only the row backgrounds change. An open detail panel keeps its slots and claim
            // button.
            child.Find("bg").gameObject.GetComponent<UISprite>().spriteName = "chen";
        }
        TelsavanToast.MakeToast("全部附件兑换完成！", gameObject);
    }
}

/// <summary>
/// One stored mail as MailDao returns it.
/// </summary>
public class Mail
{
    public int id;
    public string title;
    public string from;
    public string icon;
    public string content;
    /// <summary>
    /// Either an empty string (no attachment) or JSON whose co.item array holds [id, count] pairs.
    /// </summary>
    public string attachment;
    /// <summary>
    /// Sent to the server as the claim's identifier; receiveAll treats an empty value as having no
    /// gift id.
    /// </summary>
    public string gift;
    /// <summary>
    /// Same unit as Global.getTimestamp; initList divides the difference by 86400 to get days, so
    /// both are seconds.
    /// </summary>
    public int send;
    /// <summary>
    /// 0 until the mail is opened, 1 after that, and 2 once there is nothing left to claim.
    /// </summary>
    public int status;
}
