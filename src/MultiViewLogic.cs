/*
 * On Start, finds two tab toggles, gathers the MoveViewLogic pages below this object, and shows
 * page 0. Switching hides every page, shows the current one, and calls its Init only the first
 * time it is shown, as recorded in isLoaded. Tab number maps to page by the order
 * GetComponentsInChildren returns.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class MultiViewLogic : MonoBehaviour
{
    //------------------------------------------------------
    // viewport
    //------------------------------------------------------
    //标页
    private Transform node_Tabs;
    //标页1
    private Toggle btn_Tab_1;
    //标页2
    private Toggle btn_Tab_2;
    //当前标页
    private int curIndex;
    //页
    private MoveViewLogic[] moveviews;
    //页是否已经加载
    private int[] isLoaded;
    //注册页的索引
    private int moveIndex;
    
    void Start()
    {
        node_Tabs = transform.Find("node_Tabs");
        btn_Tab_1 = node_Tabs.transform.Find("btn_Tab_1").GetComponent<Toggle>();
        btn_Tab_2 = node_Tabs.transform.Find("btn_Tab_2").GetComponent<Toggle>();
        btn_Tab_1.onValueChanged.AddListener(onTab1Click);
        btn_Tab_2.onValueChanged.AddListener(onTab2Click);
        btn_Tab_1.Select();
        initMultiView();
    }

    //切换到标页1
    void onTab1Click(bool isOn)
    {
        // isOn is not read. The curIndex check makes events for the tab already shown do nothing.
        if(curIndex == 0)
            return;
        
        curIndex = 0;
        switchPage();
    }
    
    //切换到标页2
    void onTab2Click(bool isOn)
    {
        if(curIndex == 1)
            return;
        
        curIndex = 1;
        switchPage();
    }

    //切换标页
    void switchPage()
    {
        for (int i = 0; i < moveIndex; i++)
        {
            MoveViewLogic ri = moveviews[i];
            if (ri != null)
            {
                ri.gameObject.SetActive(false);
            }
        }
        // Tab 2 needs at least two pages to have been found.
        moveviews[curIndex].gameObject.SetActive(true);
        if (isLoaded[curIndex] == 1)
        {
            //已经加载
            return;
        }

        //加载未加载的
        moveviews[curIndex].Init();
        isLoaded[curIndex] = 1;
    }
    
    //初始化标页
    void initMultiView()
    {
        //找到最大数量
        var tarr = GetComponentsInChildren<MoveViewLogic>();
        int tmovecount = tarr.Length;
    
        //初始化标页
        moveviews = new MoveViewLogic[tmovecount];
        isLoaded = new int[tmovecount];
        
        //开始创建标页
        moveIndex = 0;
        foreach(var move in tarr)
        {
            moveviews[moveIndex] = move;
            isLoaded[moveIndex] = 0;
            moveIndex++;
        }
    
        //初始化索引
        curIndex = 0;
        //切换到现在标页
        switchPage();
    }
}
