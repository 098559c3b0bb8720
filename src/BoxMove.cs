/*
 * Each frame sets the global physics gravity from input. On mobile the input is the device tilt;
 * elsewhere it is the arrow-key axes plus z for depth.
 */
using UnityEngine;

public class BoxMove : MonoBehaviour
{
    private const float Gravity = 9.81f;

    public float gravityScale = 1.0f;

    void Update()
    {
        var input = new Vector3();

        if (Application.isMobilePlatform)
        {
            input.x = Input.acceleration.x;
            input.y = Input.acceleration.y;
            input.z = Input.acceleration.z;
        }
        else
        {
            //InputManagerで設定した"Horizontal"と"Vertical"を取得
            //基本的に矢印キーを取得
            input.x = Input.GetAxis("Horizontal");
            input.y = Input.GetAxis("Vertical");

            //zキーなら奥向きに加速する。
            if(Input.GetKey("z")){
                // Because z is always ±1 on desktop, the input vector there never normalizes to
                // zero.
                input.z = 1f;
            }else{
                input.z = -1f;
            }
        }

        // Normalizing keeps only the direction, so the strength is 9.81 × gravityScale; a zero
        // mobile reading normalizes to zero and removes gravity.
        Physics.gravity = Gravity * input.normalized * gravityScale;
    }
}
