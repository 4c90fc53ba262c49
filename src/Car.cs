/*
 * Moves a car along its forward direction each frame while it is moving. ClickCar toggles that,
 * and CarMove turns the car toward a ground point and starts it. Its trigger contacts report to
 * GameManager: touching another car while gaming ends the game, and resting on a start position
 * marks that position with the manager until the car leaves it or is destroyed. Leaving the ground
 * adds a score when AddScore is set, and destroys the car.
 */
using UnityEngine;

/// <summary>
/// 车辆：沿道路方向行驶，点击停止或开动，滑动驶向某点
/// </summary>
public class Car : MonoBehaviour
{
    /// <summary>
    /// 开出地面时是否加分，关卡中的车辆为 true
    /// </summary>
    public bool AddScore;

    /// <summary>
    /// 行驶速度
    /// </summary>
    public float speed = 4;

    private bool isMove = true;

    /// <summary>
    /// 车辆所在的出生位置
    /// </summary>
    private Transform startPos;

    private GameManager gm;

    private void Awake()
    {
        gm = GameObject.Find("GameManager").GetComponent<GameManager>();
    }

    void Update()
    {
        if (isMove)
        {
            transform.position += transform.forward * speed * Time.deltaTime;
        }
    }

    /// <summary>点击车辆：停止或开动</summary>
    public void ClickCar()
    {
        isMove = !isMove;
    }

    /// <summary>驶向地面上的某点</summary>
    /// <param name="point"></param>
    public void CarMove(Vector3 point)
    {
        // The target keeps the car's own height, so the car only turns about the vertical.
        transform.LookAt(new Vector3(point.x, transform.position.y, point.z));
        isMove = true;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Car" && gm.State == GameManager.GameState.GAMING)
        {
            gm.GameOver();
        }
        else if (other.tag == "StartPos")
        {
            startPos = other.transform;
            gm.AddNotCreaterPos(startPos);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == "StartPos")
        {
            gm.RemoveNotCreaterPos(startPos);
            startPos = null;
        }
        else if (other.tag == "Ground")
        {
            if (AddScore)
            {
                gm.AddScore();
            }
            Destroy(gameObject);
        }
    }

    void OnDestroy()
    {
        if (startPos != null)
        {
            gm.RemoveNotCreaterPos(startPos);
        }
    }
}
