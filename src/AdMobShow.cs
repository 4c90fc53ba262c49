using UnityEngine;

/// <summary>
/// 广告组件，GameManager 只获取它
/// </summary>
public class AdMobShow : MonoBehaviour
{
}
