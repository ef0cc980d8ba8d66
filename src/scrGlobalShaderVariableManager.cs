using KinematicCharacterController.Core;
using UnityEngine;

/// <summary>
/// Runs in edit mode too. OnPreRender is called only for the camera this component sits on, each
/// time that camera renders.
/// </summary>
[ExecuteAlways]
public class scrGlobalShaderVariableManager : MonoBehaviour
{
    private static readonly int HereComesNikoCameraMatrixRotT = Shader.PropertyToID("_HereComesNiko_CameraMatrixRotT");

    private static readonly int HereComesNikoCameraMatrixRotTInv = Shader.PropertyToID("_HereComesNiko_CameraMatrixRotT_Inv");
    private static readonly int HereComesNikoCameraForward = Shader.PropertyToID("_HereComesNiko_CameraForward");
    private static readonly int HereComesNikoCameraRight = Shader.PropertyToID("_HereComesNiko_CameraRight");
    private static readonly int HereComesNikoPlayerWorldSpacePos = Shader.PropertyToID("_HereComesNiko_PlayerWorldSpacePos");
    private static readonly int HereComesNikoAmbientColor = Shader.PropertyToID("_HereComesNiko_AmbientColor");

    private void OnPreRender()
    {
        /* The following code is used to manage a rotation of textures for animations. This is a hack to fake billboarding
         * whilst still having animations (since animations are pregenerated textures, and normally you can't actually
         * billboard a mesh with procomputed textures)
         */
        {
            //Grab the camera view matrix. Since this runs when the camera renders, we know that the Camera is active at this time
            Matrix4x4 cameraViewMatrix = Camera.current.worldToCameraMatrix;
                
            //Flatten the top-left rotation matrix (otherwise we get pitch/roll)
            Vector3 rotation = new Vector3(cameraViewMatrix.m00, cameraViewMatrix.m01, cameraViewMatrix.m02).normalized;
            // Column 0 takes the view's first row, normalized, and column 1 becomes world up,
            // which removes pitch.
            cameraViewMatrix.SetColumn(0, new Vector4(rotation.x, rotation.y, rotation.z, 0));
                
            cameraViewMatrix.SetColumn(1, new Vector4(0, 1, 0, 0));
                
            // This reads m20 and m21 after the column writes above changed them, so it sees
            // rotation.z and 0. Reordering these lines changes the result.
            Vector3 rotation2 = new Vector3(cameraViewMatrix.m20, cameraViewMatrix.m21, cameraViewMatrix.m22).normalized;
            cameraViewMatrix.SetColumn(2, new Vector4(rotation2.x, rotation2.y, rotation2.z, 0));

            // Zeroing the last column drops the view translation, leaving only the rotation part.
            cameraViewMatrix.SetColumn(3, new Vector4(0, 0, 0, 1));
                
            //Transpose the matrix so that it's inverted
            cameraViewMatrix = cameraViewMatrix.transpose;
                
            //Set the global keyword. Materials that use this keyword as part of their shader will
            //have their UVs rotated to always face the camera
            Shader.SetGlobalMatrix(HereComesNikoCameraMatrixRotT, cameraViewMatrix);
            // The inverse is taken from the already transposed matrix, so shaders get both forms.
            Shader.SetGlobalMatrix(HereComesNikoCameraMatrixRotTInv, cameraViewMatrix.inverse);
            Shader.SetGlobalVector(HereComesNikoCameraForward, Camera.current.transform.forward);
            Shader.SetGlobalVector(HereComesNikoCameraRight, Camera.current.transform.right);
        }

        /*
         * The following code is used for the highlight pulse effect to get the player's position
         */
        {
            // With no character present, the previous player position stays set globally.
            if (MyCharacterController.instance != null)
            {
                Vector3 playerPosition = MyCharacterController.instance.transform.position;
                Shader.SetGlobalVector(HereComesNikoPlayerWorldSpacePos, playerPosition);
            }
        }
        
        /* The following code converts the ambient color from sRGB (everything is gamma-space) to Linear-space, for use
         * in the shaders
         */
        {
            Color ambientColor = RenderSettings.ambientLight;
            // The 2.2 power approximates the sRGB curve, so 0.5 becomes about 0.218. Alpha is
            // raised as well.
            ambientColor.r = Mathf.Pow(ambientColor.r, 2.2f);
            ambientColor.g = Mathf.Pow(ambientColor.g, 2.2f);
            ambientColor.b = Mathf.Pow(ambientColor.b, 2.2f);
            ambientColor.a = Mathf.Pow(ambientColor.a, 2.2f);
            Shader.SetGlobalColor(HereComesNikoAmbientColor, ambientColor);
        }
    }
}
