/*
 * Static Unity helpers used across the game. Most methods walk a GameObject's hierarchy with
 * GetComponentsInChildren, which also returns the root's own component. They then either return
 * the first component whose name matches or apply a setting to every component found. The NGUI
 * helpers build on that search to wire click callbacks, spawn effects under a named parent, and
 * switch colliders, widgets and layers on or off. FindChildrenByNames builds a name-to-Transform
 * map that FindChildInDict reads afterwards. ReadCSV loads a TextAsset from Resources and splits
 * it into rows of fields with quote handling, and small parsers turn comma lists or name suffixes
 * into numbers.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;


public class GenericHelper: ScriptableObject
{
    #region 解析CSV
    /// <summary>
    /// Read-only table of the three marker bytes that RemoveBOM checks at the start of a buffer; it
    /// is the only static state in the class.
    /// </summary>
    static byte[] sBOMBytes = new byte[] { 0xEF, 0xBB, 0xBF };
    /// <summary>
    /// Sets isBom from the first three bytes. It returns the same array when they don't match, and
    /// otherwise returns a new, shorter copy without the marker.
    /// </summary>
    public static byte[] RemoveBOM(byte[] data, ref bool isBom)
    {
        isBom = false;
        if (data.Length >= 3 &&
            data[0] == sBOMBytes[0] &&
            data[1] == sBOMBytes[1] &&
            data[2] == sBOMBytes[2])
        {
            isBom = true;

        }
        if (!isBom)
        {
            return data;
        }
        
        int start = 0;
        // Skips every leading byte that equals any of the three marker values. For the three
        // marker bytes followed by one other byte, start becomes 3 and a one-byte array is
        // returned.
        for (int i = 0; i < data.Length; i++)
        {
            if (data[i] != sBOMBytes[0] && data[i] != sBOMBytes[1] && data[i] != sBOMBytes[2])
            {
                start = i;
                break;
            }
        }
        // The result is always a fresh array when a marker was found, so callers must use the
        // return value rather than the buffer they passed in.
        byte[] target = new byte[data.Length - start];
        System.Array.Copy(data, start, target, 0, target.Length);
        return target;

    }//end RemoveBOM

    #endregion

    #region 查找物体
    /// <summary>
    /// Searches only active children, because the default GetComponentsInChildren skips inactive
    /// ones. The root itself can match, and the first name match in the array wins.
    /// </summary>
    public static Transform FindChildByName(Transform go, string childname)
    {
        Transform[] coms = go.GetComponentsInChildren<Transform>();

        foreach (Transform com in coms)
        {
            if (com.name.CompareTo(childname) == 0)
            {
                return com;
            }

        }
        return null;
    }//end FindChildByName

    /// <summary>
    /// 查找父物体
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="go"></param>
    /// <returns></returns>
    public static T FindParentByType<T>(GameObject go)
        where T : Component
    {
        T com = null;
        // Starts at the parent, so a T on go itself is ignored. It climbs one level at a time and
        // stops at the first ancestor that has a T, or returns null after the scene root.
        Transform target = go.transform.parent;
        while (target != null && com == null)
        {
            com = target.GetComponent<T>();
            target = target.parent;
        }
        return com;
    }


    public static GameObject FindChildByName(GameObject go, string childname, bool includeInactive = false)
    {
        if (go == null)
            return null;
        // With includeInactive false, children under inactive objects can't be found. Returns null
        // for a null root or when no name matches exactly.
        Transform[] coms = go.transform.GetComponentsInChildren<Transform>(includeInactive);

        foreach (Transform com in coms)
        {
            if (com.name.CompareTo(childname) == 0)
            {
                return com.gameObject;
            }
        }
        return null;
    }//end FindChildByName

    /// <summary>
    /// 查找所有孩子
    /// </summary>
    /// <param name="go"></param>
    /// <param name="childNames"></param>
    /// <returns></returns>
    public static Dictionary<string, Transform> FindChildrenByNames(GameObject go, string[] childNames)
    {
        Dictionary<string, Transform> trans_dict = new Dictionary<string, Transform>();
        if (go == null)
        {
            return trans_dict ;
        }

        // Always includes inactive children. Each name maps to its first matching Transform, later
        // duplicates are ignored, and null or empty names are skipped. Names with no match are
        // simply absent from the result.
        Transform[] coms = go.transform.GetComponentsInChildren<Transform>(true);

        for (int i = 0; i < coms.Length; i ++)
        {
            for (int j = 0; j < childNames.Length; j ++)
            {
                if (null != coms[i]
                    &&!string.IsNullOrEmpty(childNames[j])
                    && coms[i].name.CompareTo(childNames[j]) == 0
                    && !trans_dict.ContainsKey(childNames[j]))
                {
                    trans_dict.Add(childNames[j], coms[i]);
                }
            }
        }

        return trans_dict;
    }

    /// <summary>
    /// 从dictionary中获取需要的对象
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="dict"></param>
    /// <returns></returns>
    public static T FindChildInDict<T>(Dictionary<string, Transform> dict, string name) where T : Component
    { 
        Transform tran = null;
        T com = null;
        bool bret = false;
        // Null comes back, with an error logged, in each of three cases: the name is missing, its
        // Transform is null, or the Transform has no T component.
        if (dict.TryGetValue(name, out tran) && tran != null)
        {
            com = tran.GetComponent<T>();
            if (com != null)
                bret = true;
        }
        if (!bret)
        {
            Logger.Out(string.Format("can not find child : {0}", name), LogLevel.ERROR);
        }
        return com;
    }

    /// <summary>
    /// 根据容含的名称 查找物体
    /// </summary>
    /// <param name="go"></param>
    /// <param name="childPartName"></param>
    /// <returns></returns>
    public static GameObject FindChildByPartName(GameObject go, string childPartName, bool includeInactive = false)
    {
        if (go == null)
            return null;
        Transform[] coms = go.transform.GetComponentsInChildren<Transform>(includeInactive);

        foreach (Transform com in coms)
        {
            // Matches on a substring rather than the whole name. "btn" would match both "btn_ok"
            // and "close_btn", and the first one in array order is returned.
            if (com.name.Contains(childPartName))
            {
                return com.gameObject;
            }
        }
        return null;
    }//end FindChildByPartName


    #endregion

    #region NGUIButton
    /// <summary>
    /// The click is registered on the object's BoxCollider, not the GameObject. The sound name
    /// defaults to "sound_001" only when this overload is called directly.
    /// </summary>
    public static void NGUIOnClickSound(GameObject go, UIEventListener.VoidDelegate onClickCallBack, string soundName = "sound_001")
    {
        if (go == null)
        {
            return;
        }
        // 创建事件
        BoxCollider bc = go.GetComponent<BoxCollider>();
        UIEventManager.AddOnClick(bc, onClickCallBack, soundName);
    }

    public static void NGUIOnClickSound(GameObject root, string childName, UIEventListener.VoidDelegate onClickCallBack, string soundName = "",bool includeInactive = false)
    {
        // This overload defaults soundName to an empty string and passes it on unchanged, so the
        // other overload's "sound_001" default doesn't apply here.
        GameObject temp = FindChildByName(root, childName, includeInactive);
        if (temp != null)
        {
            NGUIOnClickSound(temp, onClickCallBack, soundName);
        }
    }

    public static void NGUIOnClick(GameObject go, UIEventListener.VoidDelegate onClickCallBack)
    {
        if (go != null )
        {
            // Assigning with = replaces any onClick handler the listener already had instead of
            // adding to it.
            UIEventListener.Get(go).onClick = onClickCallBack;
        }
    }

    /// <summary>
    /// Returns whether an active child with that exact name was found and wired. On false, no
    /// handler was set.
    /// </summary>
    public static bool NGUIOnClick(GameObject root, string childname, UIEventListener.VoidDelegate onClickCallBack)
    {
        GameObject temp = FindChildByName(root, childname);
        if (temp != null)
        {
            UIEventListener.Get(temp).onClick = onClickCallBack;
            return true;
        }

        return false;
    }

    public static void PlayNGUIButtonSound(GameObject buttonobj, string audioname)
    {
        // Makes sure the button has a UIPlaySound component, adding one only when it is missing.
        UIPlaySound sound = buttonobj.GetComponent<UIPlaySound>();
        if (sound == null)
        {
            sound = buttonobj.AddComponent<UIPlaySound>();

        }

    }

    public static T FindChildWidgetByName<T>(GameObject go,string childname, bool includeInactive = false)
        where T:UIWidget
    {
        T widget = null;
        if (go == null)
            return widget;
        Transform[] coms = go.transform.GetComponentsInChildren<Transform>(includeInactive);

        foreach (Transform com in coms)
        {
            if (com.name.CompareTo(childname) == 0)
            {
                // Returns the T component of the first name match even when that object has no T.
                // The search does not go on to later objects with the same name.
                return com.GetComponent<T>();
            }
        }
        return widget;
    }//end FindChildWidgetByName

     public static UIProgressBar FindChildProcessBardByName(GameObject go, string childname)
    {
        UIProgressBar bar = null;
        // Searches active children only, and returns the progress bar of the first name match, or
        // null.
        Transform[] coms = go.transform.GetComponentsInChildren<Transform>();
        
        foreach (Transform com in coms)
        {
            if (com.name.CompareTo(childname) == 0)
            {
                return com.GetComponent<UIProgressBar>();
            }
        }
        return bar;
    }//end FindChildProcessBardByName

    public static UIPanel FindChildUIPanelName(GameObject go, string childname)
    {
        UIPanel panel = null;
        // Same search as above but for UIPanel: active children only, first exact name match.
        Transform[] coms = go.transform.GetComponentsInChildren<Transform>();

        foreach (Transform com in coms)
        {
            if (com.name.CompareTo(childname) == 0)
            {
                return com.GetComponent<UIPanel>();
            }
        }
        return panel;
    }//end FindChildUIPanelName

    #endregion

    #region NGUI
    public static void CreateUIEffects(GameObject uiroot, string parentname, string nguiname,float destroytime = 3.0f)
    {
        // Loads the effect prefab, then instantiates it under the named child of uiroot through
        // NGUITools.AddChild.
        GameObject nguiRes = ResManager.LoadNGUIRes(nguiname);
        GameObject parentgo = GenericHelper.FindChildByName(uiroot, parentname);
        GameObject nguieffect = NGUITools.AddChild(parentgo, nguiRes);
        // A destroytime of zero or less keeps the effect for good. With the default of 3, it is
        // destroyed three seconds after creation.
        if (destroytime > 0.0f)
        {
            GameObject.Destroy(nguieffect, destroytime);
        }
       
    }

    // 直接添加到队NGUI UIRoot下
    public static void CreateUIEffects(string nguiname, float destroytime = 3.0f)
    {
        GameObject nguiRes = ResManager.LoadNGUIRes(nguiname);
        
        // Parents the effect directly under the shared 2D UI root held by StateManager instead of
        // looking up a named parent.
        GameObject nguieffect = NGUITools.AddChild(StateManager.share.gui_2d_root, nguiRes);
        if (destroytime > 0.0f)
        {
            GameObject.Destroy(nguieffect, destroytime);
        }
    }

    public static void AddNGUITweenAlpha(GameObject go, float from = 0, float to = 1, float duration = 0.3f)
    {
        // Adds a new TweenAlpha on every call, even if one is already present. The value is reset
        // to 0 before from, to and duration are set.
        TweenAlpha tweenAlpha = go.AddComponent<TweenAlpha>();
        tweenAlpha.value = 0.0f;
        tweenAlpha.from = from;
        tweenAlpha.to = to;
        tweenAlpha.duration = duration;
    }


    /// <summary>
    /// 激活关闭boxcollier
    /// </summary>
    /// <param name="root"></param>
    /// <param name="isenable"></param>
    public static void SetEnableBoxCollider(GameObject root, bool isenable,bool includeInactive = false)
    {
        if (root == null)
        {
            return;
        }
        // Sets enabled on every BoxCollider under root, including the root's own. Inactive
        // children are reached only when includeInactive is true.
        BoxCollider[] uibox = root.GetComponentsInChildren<BoxCollider>(includeInactive);

        foreach (BoxCollider bc in uibox)
        {
            bc.enabled = isenable;

        }

    }


    /// <summary>
    /// 由于NGUI一些原因要求需要重新激活或是隐藏
    /// </summary>
    /// <param name="isenable"></param>
    public static void SetEnableNGUIObjs(GameObject root, bool isenable)
    {
        if (root == null)
        {
            return;
        }
        BoxCollider[] uibox = root.GetComponentsInChildren<BoxCollider>();

        foreach (BoxCollider bc in uibox)
        {
            bc.enabled = isenable;
            if (isenable)
            {
                // When enabling, each collider's GameObject is turned off and back on, which
                // re-runs its OnDisable and OnEnable. Disabling only turns the collider off.
                bc.gameObject.SetActive(false);
                bc.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// 由于特殊要求需要特殊处理
    /// </summary>
    /// <param name="root"></param>
    public static void SetDisableNGUIObjsExpect(GameObject root, GameObject ExpectObj)
    {
        if (root == null)
        {
            return;
        }
        BoxCollider[] uibox = root.GetComponentsInChildren<BoxCollider>();

        foreach (BoxCollider bc in uibox)
        {
            // Disables every collider except those on ExpectObj. ExpectObj's collider keeps
            // whatever state it had; it is not switched on.
            if (bc.gameObject != ExpectObj)
                bc.enabled = false;
        }
    }

    /// <summary>
    /// Two-phase toggle. Call with false first: it records into a new list the colliders that were
    /// already disabled and disables the rest. The later call with true takes that list and
    /// re-enables only colliders not in it, so earlier disabled ones stay disabled.
    /// </summary>
    public static void SetEnableNGUIObjs(GameObject root, bool isenable, ref List<BoxCollider> object_not_change)
    {
        if (root == null)
        {
            return;
        }

        if (!isenable)
        {
            // The disable pass replaces the caller's list, so a list from an earlier pair is
            // dropped.
            object_not_change = new List<BoxCollider>();
        }

        BoxCollider[] uibox = root.GetComponentsInChildren<BoxCollider>();
        foreach (BoxCollider bc in uibox)
        {
            if (isenable)
            {
                // The list is searched by reference. A collider recorded as already disabled is
                // left untouched, and it is not reactivated either.
                BoxCollider bcfind = object_not_change.Find((x) => { return x == bc; });
                if (bcfind == null)
                {
                    bc.enabled = isenable;
                    bc.gameObject.SetActive(false);
                    bc.gameObject.SetActive(true);
                }
            }
            else
            {
                if (bc.enabled == false)
                {
                    object_not_change.Add(bc);
                }
                else
                {
                    bc.enabled = isenable;
                }
            }
        }
    }

    /// <summary>
    /// Toggles every UISprite, UILabel and UITexture under root, and then hands colliders to
    /// SetEnableNGUIObjs. Showing the UI therefore also reactivates every object that has a
    /// collider.
    /// </summary>
    public static void SetVisibleNGUIObjs(GameObject root, bool isvisible)
    {
        UISprite[] uisprite = root.GetComponentsInChildren<UISprite>();
        foreach (UISprite sp in uisprite)
        {
            sp.enabled = isvisible;

        }

        UILabel[] uilabel = root.GetComponentsInChildren<UILabel>();
        foreach (UILabel lb in uilabel)
        {
            lb.enabled = isvisible;
        }

        UITexture[] uitexture = root.GetComponentsInChildren<UITexture>();
        foreach (UITexture tx in uitexture)
        {
            tx.enabled = isvisible;
        }

        SetEnableNGUIObjs(root, isvisible);

    }

    /// <summary>
    /// 设置root和子物体到层
    /// </summary>
    /// <param name="root"></param>
    /// <param name="layername"></param>
    public static void SetLayer(GameObject root, string layername, bool includeInactive = false)
    {
        // Assigns the layer to root and all its children. Inactive children keep their old layer
        // unless includeInactive is true.
        root.layer = LayerMask.NameToLayer(layername);
        Transform[] uitrans = root.transform.GetComponentsInChildren<Transform>(includeInactive);
        foreach (Transform t in uitrans)
        {
            t.gameObject.layer = LayerMask.NameToLayer(layername);
        }
    }//end SetLayer

    /// <summary>
    /// 获取层的遮罩值
    /// </summary>
    /// <param name="ln"></param>
    /// <returns></returns>
    public static LayerMask GetLayerMask(string ln)
    {
        // Turns a layer index into a single-bit mask. A layer at index 5 gives 1 << 5 = 32.
        int layermask = (1 << LayerMask.NameToLayer(ln));
        return layermask;
    }

    #endregion

    #region 特效
    /// <summary>
    /// 播放或停止特效
    /// </summary>
    /// <param name="particles"></param>
    /// <param name="play"></param>
    public static void PlayParticles(ParticleSystem[] particles, bool play)
    {
        if (particles == null)
        {
            return;
        }
        // Null entries are skipped. Play(true) and Stop(true) also act on each system's child
        // particle systems.
        foreach (ParticleSystem p in particles)
        {
            if (p == null)
                continue;
            if (play)
            {
                p.Play(true);
            }
            else
            {
                p.Stop(true);
            }
        }
    }

    #endregion

    #region CSV读写

    /// <summary>
    /// Loads the file as a TextAsset from Resources and returns one list of field strings per line.
    /// Reading stops at the first empty line, so rows after a blank line are not read.
    /// </summary>
    public static List<List<string>> ReadCSV(string filename)
    {
        List<List<string>> ret = new List<List<string>>();
        TextAsset textasset = Resources.Load<TextAsset>(filename);
        
        StringReader reader = new StringReader(textasset.text);

        string line = reader.ReadLine();
        while (!string.IsNullOrEmpty(line))
        {
            string _str = line;
            List<string> row = new List<string>();
            ret.Add(row);
            while (true)
            {
                if (_str.Length == 0)
                    break;
                // A field that opens with a quote runs up to a closing quote that is followed by a
                // comma or by the end of the line.
                if (_str.StartsWith("\""))
                {
                    int checkpos = -1;
                    bool matched = false;
                    for (int i = 1; i < _str.Length; i++)
                    {
                        // The i - checkpos > 1 test skips a quote that comes right after a
                        // rejected one, so a doubled quote is not taken as a close. For
                        // "b,""c""",d the quotes at 3 and 6 are rejected, the one at 8 is followed
                        // by a comma and closes the field, which becomes b,"c".
                        if (_str[i] == '"' && i - checkpos > 1)
                        {
                            //测试字符后面的字符
                            if (i + 1 >= _str.Length || _str[i + 1] == ',')
                            {
                                // Removes the opening and closing quotes and collapses doubled
                                // quotes into single ones.
                                string newstr = _str.Substring(1, i - 1);
                                newstr = newstr.Replace("\"\"", "\"");
                                row.Add(newstr);
                                // Removes the field plus its trailing comma. Mathf.Min keeps the
                                // count within the string when the closing quote ends the line.
                                _str = _str.Remove(0, Mathf.Min(i + 2, _str.Length));
                                matched = true;
                                break;
                            }
                            else
                            {
                                checkpos = i;
                            }
                        }
                    }
                    // No closing quote was found, so the rest of the line after the opening quote
                    // becomes the last field of the row.
                    if (!matched)
                    {
                        row.Add(_str.Substring(1).Replace("\"\"", "\""));
                        break;
                    }
                }
                else
                {
                    // An unquoted field runs up to the next comma, or to the end of the line when
                    // there is none.
                    int index = _str.IndexOf(',');
                    if (index < 0)
                    {
                        index = _str.Length;
                    }
                    string newstr = _str.Substring(0, index);
                    row.Add(newstr);
                    // A line ending in a comma yields no trailing empty field, because the empty
                    // remainder ends the loop. "a," gives the single field a.
                    if (index != _str.Length)
                    {
                        _str = _str.Remove(0, index + 1);
                    }
                    else
                    {
                        break;
                    }
                }

            }//end while

            line = reader.ReadLine();

        }//end while
        return ret;
    }//end ReadCSV

    public static Queue<float> ParseStringToNumberArray(string str)
    {
        Queue<float> ret = new Queue<float>();
        if (string.IsNullOrEmpty(str))
        {
            return ret;
        }
        string[] strs = str.Split(new char[] {','});
        foreach (string s in strs)
        {
            // Splits on commas and parses each part with float.Parse, which throws on a part that
            // isn't a number. "1.5,2" gives a queue holding 1.5 then 2, and null or empty input
            // gives an empty queue.
            float value = float.Parse(s);
            ret.Enqueue(value);
        }
        return ret;
    }//end ParseStringToNumberArray

    /// <summary>
    /// 解析3,383 这类字符串转为奖励ID列表
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public static List<int> ParseStringToIntList(string str)
    {
        List<int> intList = new List<int>();
        string[] strs = str.Split(new char[] { ',' });
        foreach (string s in strs)
        {
            int itemid;
            bool bret = int.TryParse(s, out itemid);
            if (bret)
            {
                intList.Add(itemid);
            }
            else
            {
                // All or nothing: one part that isn't an integer empties the whole list. "3,383"
                // gives [3, 383], while "3,x" or an empty string gives [].
                intList.Clear();
                break;
            }
            
        }
        return intList;
    }//end ParseStringToIntList


    #endregion

    /// <summary>
    /// 获取物体的颜色
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public static int GetItemIndex(string name)
    {
        int index = name.IndexOf("_");
        int rating ;
        // Parses the text after the first underscore; "item_4" gives 4. With no underscore the
        // whole name is parsed, and a parse failure leaves rating at 0.
        int.TryParse(name.Substring((index + 1)), out rating);
        return rating;
    }

    #region tool

    public static Vector3 Vector3Divide(Vector3 lhs, Vector3 rhs)
    {
        // Divides component by component. A zero component in rhs gives infinity or NaN under
        // float rules rather than an exception.
        return new Vector3(lhs.x / rhs.x, lhs.y / rhs.y, lhs.z / rhs.z);
    }

    public static Vector3 Vector3Multiply(Vector3 lhs, Vector3 rhs)
    {
        return new Vector3(lhs.x * rhs.x, lhs.y * rhs.y, lhs.z * rhs.z);
    }

    public static int NumberFromSuffix(string str, string c)
    {
        // Takes the text after the last occurrence of c. "btn_12" with "_" gives 12, and if c is
        // absent the whole string is parsed. A parse failure logs an error and returns -1.
        int last = str.LastIndexOf(c);
        string new_str = str.Substring(last + 1, str.Length - last -1);
        int ret = -1;
        bool bret = int.TryParse(new_str, out ret);
        if (bret)
        {
            return ret;
        }

        Debug.LogError(string.Format("it can not parse string {0} from suffix to number" , str));

        return -1;
    }
    #endregion
}//end GenericHelper
