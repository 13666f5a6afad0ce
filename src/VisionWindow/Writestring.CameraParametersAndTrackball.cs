using HalconDotNet;
using System;

namespace VisionWindow
{
    internal partial class Writestring
    {
        /// <summary>
        /// Returns a copy of CameraParamIn with each name in ParamName replaced by the value at the
        /// same position in ParamValue. Names are looked up in the parameter names from
        /// get_cam_par_names; an unknown name throws, and the input tuple is never modified.
        /// </summary>
        public static void set_cam_par_data(HTuple hv_CameraParamIn, HTuple hv_ParamName, HTuple hv_ParamValue, out HTuple hv_CameraParamOut)
        {
            HTuple hv_I = new HTuple();
            HTuple hv_ParamNameCurr = new HTuple();
            HTuple hv_Index = new HTuple();
            HTuple hv_CameraType = new HTuple(), hv_ParamNames = new HTuple();
            HTuple hv_IsTelecentric = new HTuple();
            // Initialize local and output iconic variables 
            hv_CameraParamOut = new HTuple();
            try
            {
                //
                //This procedure sets the internal
                //camera parameters of one or more cameras
                //in a camera parameter tuple.
                //
                //This procedure needs get_cam_par_names.
                //
                //Because of the high number of possible
                //parameters, they are set in a loop.
                //
                //Check if all parameters are valid.
                if ((int)(new HTuple((new HTuple(hv_ParamName.TupleLength())).TupleNotEqual(new HTuple(hv_ParamValue.TupleLength()))
                    )) != 0)
                {
                    // Names and values are paired by position, so differing lengths would shift
                    // every later pair.
                    throw new HalconException("Different number of values in ParamName and ParamValue");
                }
                //
                //Get the camera type and the valid camera parameter names, in tuple order.
                hv_ParamNames.Dispose(); hv_CameraType.Dispose();
                get_cam_par_names(hv_CameraParamIn, out hv_CameraType, out hv_ParamNames);
                //
                //Replace parameters.
                hv_CameraParamOut.Dispose();
                // Work on a copy so a later exception leaves the caller's parameter tuple
                // unchanged.
                hv_CameraParamOut = new HTuple(hv_CameraParamIn);
                hv_I = 0;
                for (; (int)hv_I <= (int)((new HTuple(hv_ParamName.TupleLength())) - 1); hv_I = (int)hv_I + 1)
                {
                    hv_ParamNameCurr.Dispose();
                    hv_ParamNameCurr = hv_ParamName.TupleSelect(
                        hv_I);
                    hv_Index.Dispose();
                    hv_Index = hv_ParamNames.TupleFind(
                        hv_ParamNameCurr);
                    // TupleFind yields -1 when the name is not among the valid parameters of this
                    // camera model.
                    if ((int)(new HTuple(hv_Index.TupleNotEqual(-1))) != 0)
                    {
                        if (hv_CameraParamOut == null)
                            hv_CameraParamOut = new HTuple();
                        // The value is written before the focus check, but a failed check throws
                        // and the partly edited output is discarded.
                        hv_CameraParamOut[hv_Index] = hv_ParamValue.TupleSelect(
                            hv_I);
                    }
                    else
                    {
                        throw new HalconException(new HTuple("Wrong ParamName ") + hv_ParamNameCurr);
                    }
                    if ((int)(new HTuple(hv_ParamNameCurr.TupleEqual("focus"))) != 0)
                    {
                        //
                        //Check focus value: for telecentric lenses it cannot be
                        //changed; for non-telecentric lenses it must not be 0.
                        hv_IsTelecentric.Dispose();
                        // A camera type containing "telecentric" marks a telecentric lens, but
                        // "image_side_telecentric" also contains that substring and is excluded,
                        // since it is handled like a non-telecentric lens here.
                        hv_IsTelecentric = (new HTuple(((hv_CameraType.TupleStrstr(
                            "telecentric"))).TupleNotEqual(-1))).TupleAnd(new HTuple(((hv_CameraType.TupleStrstr(
                            "image_side_telecentric"))).TupleEqual(-1)));
                        // IsTelecentric depends only on the camera model, so setting "focus" on a
                        // telecentric camera throws whatever the value.
                        if ((int)(hv_IsTelecentric) != 0)
                        {
                            throw new HalconException(
                                "Focus for telecentric lenses is always 0, and hence, cannot be changed.");
                        }
                        else if ((int)((hv_IsTelecentric.TupleNot()).TupleAnd((hv_ParamValue.TupleSelect(
                            hv_I)).TupleEqual(0.0))) != 0)
                        {
                            // Only an exact 0.0 is rejected; negative focus values pass this
                            // check.
                            throw new HalconException("Focus for non-telecentric lenses must not be 0.");
                        }
                    }
                }
                hv_I.Dispose();
                hv_ParamNameCurr.Dispose();
                hv_Index.Dispose();
                hv_CameraType.Dispose();
                hv_ParamNames.Dispose();
                hv_IsTelecentric.Dispose();

                return;
            }
            catch (HalconException HDevExpDefaultException)
            {
                hv_I.Dispose();
                hv_ParamNameCurr.Dispose();
                hv_Index.Dispose();
                hv_CameraType.Dispose();
                hv_ParamNames.Dispose();
                hv_IsTelecentric.Dispose();

                // All locals are disposed before rethrowing so HALCON handles are not leaked on
                // failure.
                throw HDevExpDefaultException;
            }
        }

        /// <summary>
        /// Maps a mouse drag from (MX1,MY1) to (MX2,MY2) onto a rotation quaternion. SensFactor
        /// scales the angle, and TrackballSize is the trackball radius.
        /// </summary>
        public static void trackball(
            HTuple hv_MX1,
            HTuple hv_MY1,
            HTuple hv_MX2,
            HTuple hv_MY2,
            HTuple hv_VirtualTrackball,
            HTuple hv_TrackballSize,
            HTuple hv_SensFactor,
            out HTuple hv_QuatRotation)
        {
            // Local control variables 
            HTuple hv_P1 = new HTuple(), hv_P2 = new HTuple();
            HTuple hv_Nxyz = new HTuple(), hv_Chord = new HTuple();
            HTuple hv_Angle = new HTuple(), hv_Norm = new HTuple();

            // Initialize local and output iconic variables 
            hv_QuatRotation = new HTuple();
            try
            {
                // A zero-length drag returns the identity quaternion [1,0,0,0], so the later
                // division by the axis norm is never reached with a zero vector.
                if ((int)((new HTuple(hv_MX1.TupleEqual(hv_MX2))).TupleAnd(new HTuple(hv_MY1.TupleEqual(
                    hv_MY2)))) != 0)
                {
                    hv_QuatRotation.Dispose();
                    hv_QuatRotation = new HTuple();
                    hv_QuatRotation[0] = 1;
                    hv_QuatRotation[1] = 0;
                    hv_QuatRotation[2] = 0;
                    hv_QuatRotation[3] = 0;
                    hv_P1.Dispose();
                    hv_P2.Dispose();
                    hv_Nxyz.Dispose();
                    hv_Chord.Dispose();
                    hv_Angle.Dispose();
                    hv_Norm.Dispose();

                    return;
                }
                //Project startpoint and endpoint on trackball.
                hv_P1.Dispose();
                project_point_on_trackball(hv_MX1, hv_MY1, hv_VirtualTrackball, hv_TrackballSize,
                    out hv_P1);
                hv_P2.Dispose();
                project_point_on_trackball(hv_MX2, hv_MY2, hv_VirtualTrackball, hv_TrackballSize,
                out hv_P2);

                //Calculate axis of rotation (normal of the plane defined by both
                //points and M).
                hv_Nxyz.Dispose();
                // The cross product of the two projected points is perpendicular to both, giving
                // the rotation axis.
                tuple_vector_cross_product(hv_P1, hv_P2, out hv_Nxyz);
                hv_Chord.Dispose();
                using (HDevDisposeHelper dh = new HDevDisposeHelper())
                {
                    // The chord between the projected points; its length sets the rotation angle.
                    hv_Chord = hv_P2 - hv_P1;
                }

                //Calculate angle between both points and axis of rotation.
                hv_Angle.Dispose();
                using (HDevDisposeHelper dh = new HDevDisposeHelper())
                {
                    // Half the chord divided by the radius is the sine of half the angle between
                    // the points. For example, chord 1.0 and radius 1.0 give 0.5, asin 0.5 = 30°,
                    // so the rotation is 60° before SensFactor.
                    hv_Angle = ((((hv_Chord * hv_Chord)).TupleSum()
                            ).TupleSqrt()) / (new HTuple(2.0) * hv_TrackballSize);
                }
                // Clamping keeps TupleAsin within its domain [-1,1], since projected points can
                // lie more than one diameter apart.
                if ((int)(new HTuple(hv_Angle.TupleGreater(1.0))) != 0)
                {
                    hv_Angle.Dispose();
                    hv_Angle = 1.0;
                }
                if ((int)(new HTuple(hv_Angle.TupleLess(-1.0))) != 0)
                {
                    hv_Angle.Dispose();
                    hv_Angle = -1.0;
                }
                using (HDevDisposeHelper dh = new HDevDisposeHelper())
                {
                    // Angle is in radians after asin; doubling turns the half-angle into the full
                    // angle between the points.
                    HTuple ExpTmpOutVar_0 = (new HTuple(2.0) * (hv_Angle.TupleAsin())) * hv_SensFactor;
                    hv_Angle.Dispose();
                    hv_Angle = ExpTmpOutVar_0;
                }
                hv_Norm.Dispose();
                using (HDevDisposeHelper dh = new HDevDisposeHelper())
                {
                    hv_Norm = ((hv_Nxyz * hv_Nxyz).TupleSum()).TupleSqrt();
                }

                //Convert the axis of rotation to a normalized vector.
                //Calculate the axis and angle of rotation.
                if ((int)(new HTuple(hv_Norm.TupleGreater(0.0))) != 0)
                {
                    using (HDevDisposeHelper dh = new HDevDisposeHelper())
                    {
                        {
                            HTuple ExpTmpOutVar_0 = hv_Nxyz / hv_Norm;
                            hv_Nxyz.Dispose();
                            hv_Nxyz = ExpTmpOutVar_0;
                        }
                    }
                }
                using (HDevDisposeHelper dh = new HDevDisposeHelper())
                {
                    hv_QuatRotation.Dispose();
                    HOperatorSet.AxisAngleToQuat(hv_Nxyz.TupleSelect(0), hv_Nxyz.TupleSelect(1),
                        hv_Nxyz.TupleSelect(2), hv_Angle, out hv_QuatRotation);
                }
                hv_P1.Dispose();
                hv_P2.Dispose();
                hv_Nxyz.Dispose();
                hv_Chord.Dispose();
                hv_Angle.Dispose();
                hv_Norm.Dispose();

                return;
            }
            catch (HalconException HDevExpDefaultException)
            {
                hv_P1.Dispose();
                hv_P2.Dispose();
                hv_Nxyz.Dispose();
                hv_Chord.Dispose();
                hv_Angle.Dispose();
                hv_Norm.Dispose();

                throw HDevExpDefaultException;
            }
        }

        // Chapter: Matrix / Cross-Product
        // Short Description: Calculate the vector product of two vectors or multiple vectors. 
        public static void tuple_vector_cross_product(HTuple hv_V1, HTuple hv_V2, out HTuple hv_VC)
        {

            // Initialize local and output iconic variables 
            hv_VC = new HTuple();
            hv_VC.Dispose();
            using (HDevDisposeHelper dh = new HDevDisposeHelper())
            {
                // The components are built in x, y, z order by concatenation: x = V1y*V2z -
                // V1z*V2y. Only indices 0 to 2 are read, so the inputs must hold at least three
                // elements.
                hv_VC = (((hv_V1.TupleSelect(1)) * (hv_V2.TupleSelect(2)))) - ((hv_V1.TupleSelect(
                    2)) * (hv_V2.TupleSelect(1)));
            }
            using (HDevDisposeHelper dh = new HDevDisposeHelper())
            {
                // The y component is V1z*V2x - V1x*V2z.
                HTuple ExpTmpOutVar_0 = hv_VC.TupleConcat(((hv_V1.TupleSelect(2)) * (hv_V2.TupleSelect(
                    0))) - ((hv_V1.TupleSelect(0)) * (hv_V2.TupleSelect(2))));
                hv_VC.Dispose();
                hv_VC = ExpTmpOutVar_0;
            }
            using (HDevDisposeHelper dh = new HDevDisposeHelper())
            {
                // The z component is V1x*V2y - V1y*V2x; for example (1,0,0)×(0,1,0) = (0,0,1).
                HTuple ExpTmpOutVar_0 = hv_VC.TupleConcat(((hv_V1.TupleSelect(0)) * (hv_V2.TupleSelect(
                    1))) - ((hv_V1.TupleSelect(1)) * (hv_V2.TupleSelect(0))));
                hv_VC.Dispose();
                hv_VC = ExpTmpOutVar_0;
            }
            return;
        }
    }
}
