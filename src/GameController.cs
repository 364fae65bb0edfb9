using BribeTo.Timer;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameController : MonoBehaviour
{
    public InputField Username;//用户名输入框
    public InputField Password;//密码输入框

    public Text ShowMessage;//提示信息

    public Button btn_Button;//触发事件的Button控件

    //（特别注意这里的监听事件与之前监听单击按钮Onclick()事件不同，它是使用了AddListener()方法添加
     void Awake()
    {
        //添加监听触发事件
        btn_Button.onClick.AddListener(OnButtonClick);
    }

    /// <summary>
    /// Button响应函数
    /// </summary>
    public void OnButtonClick()
    {
        //获取用户输入的用户名、密码
        string username = Username.text;
        string password = Password.text;
        // A new click ends the hide still pending from an earlier failure.
        StopAllCoroutines();

        //如果为指定的游戏账号，直接进入游戏
        if (username == "10000001"&&password=="<PASSWORD>")
        {
            // On success the message stays visible; only the failure branch starts the hide timer.
            ShowMessage.gameObject.SetActive(true);
            ShowMessage.text = "账号登录成功";
        }
        else//否则提示账号、密码错误，重新输入
        {
            //激活提示信息物体，显示提示消息：账号或密码错误，重新输入
            ShowMessage.gameObject.SetActive(true);
            ShowMessage.text = "账号或密码输入错误，请重新输入";
            // Each failed click starts the one-second hide anew.
            StartCoroutine(time());
        }

    }
    IEnumerator time()
    {
        yield return new WaitForSeconds(1.0f);
        ShowMessage.gameObject.SetActive(false);
    }
}
