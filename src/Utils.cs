/*
 * Static helpers for building UI hierarchies: get or add a component, clone a template under a
 * parent, and clear or resize a parent's children. Cloning activates the copy. setParent decides
 * whether the clone keeps its local position, rotation and scale or its world pose, and both
 * addChild and addChilds go through it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 一些静态方法的封装
/// </summary>
public static class Utils
{

    /// <summary>
    /// 获取一个组件脚本，如果不存在，则添加
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="obj"></param>
    /// <returns></returns>
    public static T AddComponet<T>(GameObject obj) where T : Component
    {
        // Returns the existing component when one is present, so calling this twice does not add a
        // second T.
        T t = obj.GetComponent<T>();
        if (t == null)
        {
            t = obj.AddComponent<T>();
        }
        return t;
    }

    /// <summary>
    /// 添加子节点（克隆实例，不修改范围和重置坐标）
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="child"></param>
    /// <param name="parent"></param>
    /// <returns></returns>
    public static T AddChild<T>(this GameObject child, Transform parent) where T : Component
    {
        // Clones with local transform values kept, then gets or adds T on the clone rather than on
        // the template.
        var obj = addChild(child, parent);
        T t = obj.GetComponent<T>();
        if (t == null)
        {
            t = obj.AddComponent<T>();
        }
        return t;
    }

    /// <summary>
    /// 添加子节点（克隆实例，不修改范围和重置坐标）
    /// </summary>
    /// <param name="child"></param>
    /// <param name="parent"></param>
    /// <returns></returns>
    public static GameObject addChild(this GameObject child, Transform parent)
    {
        return addChild(child, parent, true);
    }

    /// <summary>
    /// 添加子节点（克隆实例）
    /// </summary>
    /// <param name="child"></param>
    /// <param name="parent"></param>
    /// <param name="notModifyTransform">是否修改范围和重置坐标</param>
    /// <returns></returns>
    public static GameObject addChild(GameObject child, Transform parent, bool notModifyTransform)
    {
        // SetActive(true) makes the copy visible even when the template object is inactive. With a
        // null parent the clone stays at the scene root.
        GameObject go = GameObject.Instantiate(child) as GameObject;
        go.gameObject.SetActive(true);
        if (parent != null)
        {
            // With notModifyTransform the clone keeps its local transform values; without it, its
            // world pose.
            setParent(go.transform, parent, notModifyTransform);
        }
        return go;
    }

    /// <summary>
    /// 清理子物体
    /// </summary>
    /// <param name="container"></param>
    public static void clearChild(Transform container)
    {
        // Children are collected first because destroying them while indexing would shift
        // childCount and the GetChild positions, and objects would be skipped.
        List<GameObject> tempList = new List<GameObject>();
        for (int i = 0; i < container.childCount; ++i)
        {
            tempList.Add(container.GetChild(i).gameObject);
        }
        for (int i = 0; i < tempList.Count; ++i)
        {
            GameObject.DestroyImmediate(tempList[i]);
        }
    }

    /// <summary>
    /// 设定父对象
    /// </summary>
    /// <param name="child"></param>
    /// <param name="parent"></param>
    /// <param name="notModifyTransform">is modify transform</param>
    public static void setParent(Transform child, Transform parent, bool notModifyTransform = true)
    {
        if (notModifyTransform)
        {
            // Transform.SetParent keeps the world position by default, which rewrites the local
            // values. Saving and then restoring them lets the child keep the local pose it had
            // before reparenting.
            Vector3 pos = child.transform.localPosition;
            Quaternion r = child.transform.localRotation;
            Vector3 scale = child.transform.localScale;
            child.SetParent(parent);
            child.transform.localPosition = pos;
            child.transform.localRotation = r;
            child.transform.localScale = scale;
        }
        else
        {
            child.SetParent(parent);
        }
    }

    /// <summary>
    /// 添加子对象，并设置数量
    /// </summary>
    /// <param name="child"></param>
    /// <param name="parent"></param>
    /// <param name="count"></param>
    public static void addChilds(GameObject child, Transform parent, int count)
    {
        List<GameObject> enableList = new List<GameObject>();
        enableList.Clear();
        // Resizes the parent to exactly count children. Example: with 2 children and count 5, 3
        // active clones are appended with their local transforms kept; with 5 children and count
        // 3, children 3 and 4 are deactivated and then destroyed. parent must be non-null, because
        // childCount is read before any null check.
        if (parent.childCount < count)
        {
            for (int i = parent.childCount; i < count; ++i)
            {
                GameObject obj = GameObject.Instantiate(child) as GameObject;
                obj.gameObject.SetActive(true);
                if (parent != null)
                {
                    Utils.setParent(obj.transform, parent);
                }
            }
        }
        else
        {
            for (int i = count; i < parent.childCount; ++i)
            {
                GameObject fruit = parent.GetChild(i).gameObject;
                fruit.SetActive(false);
                enableList.Add(fruit);
            }
        }

        // Destroying after the loop keeps childCount stable while the children from index count
        // upward are collected.
        for (int i = 0; i < enableList.Count; ++i)
        {
            GameObject.DestroyImmediate(enableList[i].gameObject);
        }
    }
}
