/*
 * Destroys its GameObject on the first frame in which every ParticleSystem on it or its children
 * is stopped. If none are found, that happens on the first Update.
 */
using UnityEngine;

public class ParticleAutoDestruction : MonoBehaviour
{
    private ParticleSystem[] particleSystems;// 存放所有特效系统
    void Start()
    {
        particleSystems = this.GetComponentsInChildren<ParticleSystem>();// 找到所有的特效
    }

    // Update is called once per frame
    void Update()
    {
        bool isStopped = true;
        foreach (ParticleSystem ps in particleSystems)// 检查是否所有的特效都停止
        {
            if (!ps.isStopped)
            {
                isStopped = false;
            }
        }
        if (isStopped) Destroy(gameObject);// 直接删除当前特效物体
    }
}
