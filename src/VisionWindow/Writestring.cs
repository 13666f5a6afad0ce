/*
 * Runs an interactive 3D viewer on a HALCON window and draws its frames. visualize_object_model_3d
 * sets up a camera that fits the window, one pose per model and a 3D scene, then polls the mouse;
 * whenever something changes it calls dump_image_output to redraw everything. dump_image_output
 * clears the window, draws the background, and draws the scene either with DisplayScene3d or by
 * projecting contours through disp_object_model_no_opengl. It then adds labels, the trackball
 * circle, the rotation-centre cross, title and information text, and the Continue button. The
 * static g* fields are shared state read on every redraw; once gUsesOpenGL becomes "false", every
 * later redraw takes the projection path. The camera parameter helpers build and read a tuple
 * whose field order is fixed by get_cam_par_names.
 */
using System;
using System.ComponentModel;
using HalconDotNet;

namespace VisionWindow
{
	internal partial class Writestring
	{
		public static void dump_image_output(HObject ho_BackgroundImage, HTuple hv_WindowHandleBuffer,
												HTuple hv_Scene3D, HTuple hv_AlphaOrig, HTuple hv_ObjectModel3DID,
												HTuple hv_GenParamName, HTuple hv_GenParamValue, HTuple hv_CamParam,
												HTuple hv_Poses, HTuple hv_ColorImage, HTuple hv_Title, HTuple hv_Information,
												HTuple hv_Labels, HTuple hv_VisualizeTrackball, HTuple hv_DisplayContinueButton,
												HTuple hv_TrackballCenterRow, HTuple hv_TrackballCenterCol,
												HTuple hv_TrackballRadiusPixel, HTuple hv_SelectedObject, HTuple hv_VisualizeRotationCenter,
												HTuple hv_RotationCenter)
		{
			// Local iconic variables 

			HObject ho_ContoursEllipse, ho_ContoursCross, ho_ModelContours;

			// Local control variables 

			HTuple hv_SceneInstanceIndex = new HTuple();
			// The rotation centre is cloned because its z value may be raised further down; the
			// caller's tuple stays unchanged, and the clone is disposed at the end.
			HTuple hv_Exception = new HTuple(), hv_RotationCenter_COPY_INP_TMP = hv_RotationCenter.Clone();
			HTuple hv_I = new HTuple();
			HTuple hv_GenParamNameWithColor = new HTuple(), hv_GenParamValueWithColor = new HTuple();
			HTuple hv_Pose = new HTuple();
			HTuple hv_Hommat3d = new HTuple(), hv_Center = new HTuple();
			HTuple hv_X = new HTuple(), hv_Y = new HTuple(), hv_Z = new HTuple();
			HTuple hv_Row = new HTuple(), hv_Column = new HTuple();
			HTuple hv_Label = new HTuple(), hv_LabelWidths = new HTuple();
			HTuple hv_LabelHeights = new HTuple(), hv_Kth = new HTuple();
			HTuple hv_LabelLines = new HTuple(), hv_Ascent = new HTuple();
			HTuple hv_Descent = new HTuple(), hv_LineWidth = new HTuple();
			HTuple hv_LineHeight = new HTuple();
			HTuple hv_RowCrossCenter = new HTuple(), hv_ColumnCrossCenter = new HTuple();
			HTuple hv_ColorBefore = new HTuple(), hv_AngleCross = new HTuple();
			// Initialize local and output iconic variables 
			HOperatorSet.GenEmptyObj(out ho_ContoursEllipse);
			HOperatorSet.GenEmptyObj(out ho_ContoursCross);
			HOperatorSet.GenEmptyObj(out ho_ModelContours);
			try
			{
				//This procedure displays the current visualization in the buffer window.
				//
				//The current content of the buffer window is cleared first, and
				//the image Background is displayed as gray value image or color image.
				//Furthermore the parameter 'Title' is visualized at the top of the window.
				//
				//************************************
				//** Preparation of the visualization:
				//************************************
				//Clear the buffer window if it was not cleared before:
				HOperatorSet.ClearWindow(hv_WindowHandleBuffer);
				//Visualize gray value image 'BackgroundImage':
				if ((int)(hv_ColorImage) != 0)
				{
					// A nonzero ColorImage shows the background as a colour image; otherwise it is
					// shown as a gray value image.
					HOperatorSet.DispColor(ho_BackgroundImage, hv_WindowHandleBuffer);
				}
				else
				{
					HOperatorSet.DispImage(ho_BackgroundImage, hv_WindowHandleBuffer);
				}
				//If all objects are selected, the 3D scene is displayed as it is;
				//otherwise, the deselected scene instances are displayed with a
				//reduced alpha value.
				if ((int)(new HTuple(((hv_SelectedObject.TupleSum())).TupleEqual(new HTuple(hv_SelectedObject.TupleLength()
					)))) != 0)
				{
					//
					if ((int)(new HTuple(((ExpGetGlobalVar_gUsesOpenGL()).TupleEqual("true")
						))) != 0)
					{
						// Entered only while the global OpenGL flag is still "true". A failure
						// with one of the three listed error codes is handled below; any other
						// error code is rethrown.
						try
						{
							//** We should try to visualize the scene as 3D screenshot:
							//It shows the behavior of objects in 3D, but there can be problems on
							//some systems if OpenGL is not installed correctly.
							HOperatorSet.DisplayScene3d(hv_WindowHandleBuffer, hv_Scene3D, 0);
							//Exception handling:
						}
						catch (HalconException HDevExpDefaultException1)
						{
							HDevExpDefaultException1.ToHTuple(out hv_Exception);
							//If the visualization with OpenGL fails, OpenGL is deactivated:
							if ((int)((new HTuple(((hv_Exception.TupleSelect(0))).TupleEqual(5185))).TupleOr(
								new HTuple(((hv_Exception.TupleSelect(0))).TupleEqual(5188)))).TupleOr(new HTuple(((hv_Exception.TupleSelect(0))).TupleEqual(
								5187))) != 0)
							{
								// Because the flag is now "false", the check that follows sends
								// this same call to the projection fallback, so the frame is still
								// drawn. Every later call skips DisplayScene3d, because the flag
								// stays "false" until something sets it again.
								ExpSetGlobalVar_gUsesOpenGL("false");
							}
							else
							{
								//Some other exception was thrown; visualization not possible
								throw new HalconException(hv_Exception);
							}
						}
					}
					//Deactivated OpenGL/Alternative visualization of Scene3D:
					if ((int)(new HTuple(((ExpGetGlobalVar_gUsesOpenGL()).TupleEqual("false")
						))) != 0)
					{
						// The previous contours are disposed before the out parameter receives the
						// new ones.
						ho_ModelContours.Dispose();
						disp_object_model_no_opengl(out ho_ModelContours, hv_ObjectModel3DID, hv_GenParamName,
							hv_GenParamValue, hv_WindowHandleBuffer, hv_CamParam, hv_Poses);
					}
				}
				else
				{
					//Set the alpha value of the deselected scene instances
					//in order to set the selected instances more visible in the window.
					HTuple end_val49 = (new HTuple(hv_AlphaOrig.TupleLength())) - 1;
					HTuple step_val49 = 1;
					// Runs only when some entries of SelectedObject are 0. For example, [1,1,0]
					// sums to 2 and has length 3, so the test above fails. Each selected instance
					// keeps its original alpha, and each deselected one gets gAlphaDeselected (0.3
					// unless changed). The loop bound comes from AlphaOrig, so AlphaOrig and
					// SelectedObject must have one entry per scene instance.
					for (hv_SceneInstanceIndex = 0; hv_SceneInstanceIndex.Continue(end_val49, step_val49); hv_SceneInstanceIndex = hv_SceneInstanceIndex.TupleAdd(step_val49))
					{
						if ((int)(new HTuple(((hv_SelectedObject.TupleSelect(hv_SceneInstanceIndex))).TupleEqual(
							1))) != 0)
						{
							using (new HDevDisposeHelper())
							{
								HOperatorSet.SetScene3dInstanceParam(hv_Scene3D, hv_SceneInstanceIndex,
									"alpha", hv_AlphaOrig.TupleSelect(hv_SceneInstanceIndex));
							}
						}
						else
						{
							//
							HOperatorSet.SetScene3dInstanceParam(hv_Scene3D, hv_SceneInstanceIndex,
								"alpha", ExpGetGlobalVar_gAlphaDeselected());
						}
					}
					//
					try
					{
						//.. throw an exception to do the visualization without OpenGL
						if ((int)(new HTuple(((ExpGetGlobalVar_gUsesOpenGL()).TupleEqual("false")
							))) != 0)
						{
							throw new HalconException(new HTuple());
						}
						// In this branch every HalconException from DisplayScene3d, and the
						// deliberate one thrown above, leads to the gray projection fallback.
						// Nothing is rethrown here.
						HOperatorSet.DisplayScene3d(hv_WindowHandleBuffer, hv_Scene3D, 0);
						//Exception handling:
					}
					catch (HalconException HDevExpDefaultException1)
					{
						HDevExpDefaultException1.ToHTuple(out hv_Exception);
						//Without OpenGL, the deselected objects are displayed in gray.
						hv_I.Dispose();
						using (new HDevDisposeHelper())
						{
							// TupleFind returns the indices of the deselected instances, or -1 if
							// there are none. For example, [1,0,0] gives [1,2].
							hv_I = hv_SelectedObject.TupleFind(0);
						}
						if ((int)(new HTuple(hv_I.TupleNotEqual(-1))) != 0)
						{
							hv_GenParamNameWithColor.Dispose();
							using (new HDevDisposeHelper())
							{
								// Adding a string to an index tuple concatenates element by
								// element. Indices [1,2] become ["color_1","color_2"], and the
								// next step pairs each with "gray".
								hv_GenParamNameWithColor = "color_" + hv_I;
							}
							hv_GenParamValueWithColor.Dispose();
							using (new HDevDisposeHelper())
							{
								hv_GenParamValueWithColor = HTuple.TupleGenConst(new HTuple(hv_GenParamNameWithColor.TupleLength()),
									"gray");
							}
						}
						//
						using (new HDevDisposeHelper())
						{
							ho_ModelContours.Dispose();
							// The gray entries are appended after the caller's own parameters.
							// disp_object_model_no_opengl lets a "color_<index>" entry override
							// "color", so deselected models appear gray.
							disp_object_model_no_opengl(out ho_ModelContours, hv_ObjectModel3DID, (hv_GenParamName.TupleConcat(
								hv_GenParamNameWithColor)), (hv_GenParamValue.TupleConcat(hv_GenParamValueWithColor)), hv_WindowHandleBuffer,
								hv_CamParam, hv_Poses);
						}
					}
					//
					//After the possible visualization without OpenGL ...
					//restore the stored alpha values of the scene instances:
					HTuple end_val74 = (new HTuple(hv_AlphaOrig.TupleLength())) - 1;
					HTuple step_val74 = 1;
					// The alpha values changed above are put back from AlphaOrig, so the scene
					// keeps its original transparency for the next redraw.
					for (hv_SceneInstanceIndex = 0; hv_SceneInstanceIndex.Continue(end_val74, step_val74); hv_SceneInstanceIndex = hv_SceneInstanceIndex.TupleAdd(step_val74))
					{
						using (new HDevDisposeHelper())
						{
							HOperatorSet.SetScene3dInstanceParam(hv_Scene3D, hv_SceneInstanceIndex,
								"alpha", hv_AlphaOrig.TupleSelect(hv_SceneInstanceIndex));
						}
					}
				}
				//
				//
				//Visualize labels at the 3D positions of object models
				if ((int)(new HTuple(hv_Labels.TupleNotEqual(0))) != 0)
				{
					using (new HDevDisposeHelper())
					{
						// gLabelsDecor holds the label text colour at index 0 and the box flag at
						// index 1. The colour is set once here; disp_message receives an empty
						// colour, so it keeps this one.
						HOperatorSet.SetColor(hv_WindowHandleBuffer, ExpGetGlobalVar_gLabelsDecor().TupleSelect(
							0));
					}
					HTuple end_val89 = (new HTuple(hv_ObjectModel3DID.TupleLength())) - 1;
					HTuple step_val89 = 1;
					for (hv_I = 0; hv_I.Continue(end_val89, step_val89); hv_I = hv_I.TupleAdd(step_val89))
					{
						hv_Pose.Dispose();
						using (new HDevDisposeHelper())
						{
							hv_Pose = hv_Poses.TupleSelectRange(hv_I * 7, (hv_I * 7) + 6);
						}
						hv_Hommat3d.Dispose();
						HOperatorSet.PoseToHomMat3d(hv_Pose, out hv_Hommat3d);
						hv_X.Dispose(); hv_Y.Dispose(); hv_Z.Dispose();
						try
						{
							hv_Center.Dispose();
							using (new HDevDisposeHelper())
							{
								// The model's centre, given in model coordinates, is moved by the
								// model's pose into camera coordinates and then projected into
								// image row and column.
								HOperatorSet.GetObjectModel3dParams(hv_ObjectModel3DID.TupleSelect(hv_I),
									"center", out hv_Center);
							}
							hv_X.Dispose(); hv_Y.Dispose(); hv_Z.Dispose();
							using (new HDevDisposeHelper())
							{
								HOperatorSet.AffineTransPoint3d(hv_Hommat3d, hv_Center.TupleSelect(
									0), hv_Center.TupleSelect(1), hv_Center.TupleSelect(
									2), out hv_X, out hv_Y, out hv_Z);
							}
							hv_Row.Dispose(); hv_Column.Dispose();
							HOperatorSet.Project3dPoint(hv_X, hv_Y, hv_Z, hv_CamParam, out hv_Row,
								out hv_Column);
							//
							hv_Label.Dispose();
							using (new HDevDisposeHelper())
							{
								hv_Label = hv_Labels.TupleSelect(hv_I);
							}
							// A model with an empty label is skipped and gets no text.
							if ((int)(new HTuple(hv_Label.TupleNotEqual(""))) != 0)
							{
								hv_LabelLines.Dispose();
								HOperatorSet.TupleSplit(hv_Label, "\n", out hv_LabelLines);
								using (new HDevDisposeHelper())
								{
									hv_Ascent.Dispose(); hv_Descent.Dispose(); hv_LabelWidths.Dispose();
										hv_LabelHeights.Dispose();
									HOperatorSet.GetStringExtents(hv_WindowHandleBuffer, hv_LabelLines.TupleSelect(
										0), out hv_Ascent, out hv_Descent, out hv_LabelWidths, out hv_LabelHeights);
								}
								HTuple end_val119 = (new HTuple(hv_LabelLines.TupleLength())) - 1;
								HTuple step_val119 = 1;
								for (hv_Kth = 1; hv_Kth.Continue(end_val119, step_val119); hv_Kth = hv_Kth.TupleAdd(step_val119))
								{
									using (new HDevDisposeHelper())
									{
										hv_Ascent.Dispose(); hv_Descent.Dispose(); hv_LineWidth.Dispose();
											hv_LineHeight.Dispose();
										HOperatorSet.GetStringExtents(hv_WindowHandleBuffer, hv_LabelLines.TupleSelect(
											hv_Kth), out hv_Ascent, out hv_Descent, out hv_LineWidth, out hv_LineHeight);
									}
									using (new HDevDisposeHelper())
									{
										HTuple ExpTmpOutVar_0;
										HOperatorSet.TupleAdd(hv_LabelHeights, hv_LineHeight, out ExpTmpOutVar_0);
										hv_LabelHeights.Dispose();
										hv_LabelHeights = ExpTmpOutVar_0;
									}
									using (new HDevDisposeHelper())
									{
										HTuple ExpTmpOutVar_0;
										HOperatorSet.TupleMax2(hv_LabelWidths, hv_LineWidth, out ExpTmpOutVar_0);
										hv_LabelWidths.Dispose();
										hv_LabelWidths = ExpTmpOutVar_0;
									}
								}
								using (new HDevDisposeHelper())
								{
									// The whole label is passed, because disp_message splits it
									// into lines itself. The block is centred on the projected
									// point by subtracting half its height and width, then shifted
									// by gDispObjOffset, which holds a row offset at index 0 and a
									// column offset at index 1.
									disp_message(hv_WindowHandleBuffer, hv_Label, "window", hv_Row - (hv_LabelHeights / 2)+ExpGetGlobalVar_gDispObjOffset().TupleSelect(0), hv_Column - (hv_LabelWidths / 2)+ExpGetGlobalVar_gDispObjOffset().TupleSelect(1),
										new HTuple(), ExpGetGlobalVar_gLabelsDecor().TupleSelect(1));
								}
							}
							//Exception handling:
						}
						catch (HalconException HDevExpDefaultException1)
						{
							// The error is only recorded, and the loop moves on to the next model.
							HDevExpDefaultException1.ToHTuple(out hv_Exception);
							//Objects whose center cannot be determined are not labeled.
						}
					}
				}
				//Visualize trackball
				if ((int)hv_VisualizeTrackball != 0)
				{
					HOperatorSet.SetLineWidth(hv_WindowHandleBuffer, 1);
					ho_ContoursEllipse.Dispose();
					// The circle runs over a full turn of about 6.28318 radians around the
					// trackball centre, with equal radii in both directions.
					HOperatorSet.GenEllipseContourXld(out ho_ContoursEllipse, hv_TrackballCenterRow,
						hv_TrackballCenterCol, 0, hv_TrackballRadiusPixel, hv_TrackballRadiusPixel,
						0, 6.28318, "positive", 1.5);
					HOperatorSet.SetColor(hv_WindowHandleBuffer, "dim gray");
					HOperatorSet.DispXld(ho_ContoursEllipse, hv_WindowHandleBuffer);
				}
				//
				//Visualize rotation center.
				if ((int)(((new HTuple(hv_VisualizeRotationCenter.TupleNotEqual(0))).TupleAnd(
					new HTuple(((new HTuple(hv_RotationCenter_COPY_INP_TMP.TupleLength()))).TupleEqual(
					3))))) != 0)
				{
					//
					if ((int)(new HTuple(((hv_RotationCenter_COPY_INP_TMP.TupleSelect(2))).TupleLess(
						1e-10))) != 0)
					{
						if (hv_RotationCenter_COPY_INP_TMP == null)
							hv_RotationCenter_COPY_INP_TMP = new HTuple();
						hv_RotationCenter_COPY_INP_TMP[2] = 0.0000000001;
					}
					hv_RowCrossCenter.Dispose(); hv_ColumnCrossCenter.Dispose();
					using (new HDevDisposeHelper())
					{
						HOperatorSet.Project3dPoint(hv_RotationCenter_COPY_INP_TMP.TupleSelect(
							0), hv_RotationCenter_COPY_INP_TMP.TupleSelect(1), hv_RotationCenter_COPY_INP_TMP.TupleSelect(
							2), hv_CamParam, out hv_RowCrossCenter, out hv_ColumnCrossCenter);
					}
					//
					hv_AngleCross.Dispose();
					using (new HDevDisposeHelper())
					{
						// A VisualizeRotationCenter value of 1 tilts the cross by 45 degrees; any
						// other nonzero value uses 90 degrees.
						hv_AngleCross = new HTuple(90).TupleRad();
					}
					if ((int)(new HTuple(hv_VisualizeRotationCenter.TupleEqual(1))) != 0)
					{
						hv_AngleCross.Dispose();
						using (new HDevDisposeHelper())
						{
							hv_AngleCross = new HTuple(45).TupleRad();
						}
					}
					ho_ContoursCross.Dispose();
					using (new HDevDisposeHelper())
					{
						// The cross size grows with the trackball. For example, a radius of 240
						// pixels gives a cross size of 9.6.
						HOperatorSet.GenCrossContourXld(out ho_ContoursCross, hv_RowCrossCenter,
							hv_ColumnCrossCenter, hv_TrackballRadiusPixel / 25.0, hv_AngleCross);
					}
					// The cross is drawn twice, first 3 pixels wide in light gray and then 1 pixel
					// wide in dim gray on top, so it shows as a dark line with a light border.
					HOperatorSet.SetLineWidth(hv_WindowHandleBuffer, 3);
					hv_ColorBefore.Dispose();
					HOperatorSet.QueryColor(hv_WindowHandleBuffer, out hv_ColorBefore);
					HOperatorSet.SetColor(hv_WindowHandleBuffer, "light gray");
					HOperatorSet.DispXld(ho_ContoursCross, hv_WindowHandleBuffer);
					HOperatorSet.SetLineWidth(hv_WindowHandleBuffer, 1);
					HOperatorSet.SetColor(hv_WindowHandleBuffer, "dim gray");
					HOperatorSet.DispXld(ho_ContoursCross, hv_WindowHandleBuffer);
				}
				//
				//Visualize title and information text
				disp_title_and_information(hv_WindowHandleBuffer, hv_Title, hv_Information);
				//
				//Visualize continue button
				if ((int)(new HTuple(hv_DisplayContinueButton.TupleEqual("true"))) != 0)
				{
					// The button is drawn only for the exact string "true", and it is drawn last
					// so it lies on top of everything else.
					disp_continue_button(hv_WindowHandleBuffer);
				}
				// On the normal path every iconic and control local is released before returning.
				ho_ContoursEllipse.Dispose();
				ho_ContoursCross.Dispose();
				ho_ModelContours.Dispose();
				hv_RotationCenter_COPY_INP_TMP.Dispose();
				hv_SceneInstanceIndex.Dispose();
				hv_Exception.Dispose();
				hv_I.Dispose();
				hv_GenParamNameWithColor.Dispose();
				hv_GenParamValueWithColor.Dispose();
				hv_Pose.Dispose();
				hv_Hommat3d.Dispose();
				hv_Center.Dispose();
				hv_X.Dispose();
				hv_Y.Dispose();
				hv_Z.Dispose();
				hv_Row.Dispose();
				hv_Column.Dispose();
				hv_Label.Dispose();
				hv_LabelWidths.Dispose();
				hv_LabelHeights.Dispose();
				hv_Kth.Dispose();
				hv_LabelLines.Dispose();
				hv_Ascent.Dispose();
				hv_Descent.Dispose();
				hv_LineWidth.Dispose();
				hv_LineHeight.Dispose();
				hv_RowCrossCenter.Dispose();
				hv_ColumnCrossCenter.Dispose();
				hv_ColorBefore.Dispose();
				hv_AngleCross.Dispose();

				return;
			}
			catch (HalconException HDevExpDefaultException1)
			{
				// On failure the same locals are released, and then the exception is rethrown to
				// the caller.
				ho_ContoursEllipse.Dispose();
				ho_ContoursCross.Dispose();
				ho_ModelContours.Dispose();
				hv_RotationCenter_COPY_INP_TMP.Dispose();
				hv_SceneInstanceIndex.Dispose();
				hv_Exception.Dispose();
				hv_I.Dispose();
				hv_GenParamNameWithColor.Dispose();
				hv_GenParamValueWithColor.Dispose();
				hv_Pose.Dispose();
				hv_Hommat3d.Dispose();
				hv_Center.Dispose();
				hv_X.Dispose();
				hv_Y.Dispose();
				hv_Z.Dispose();
				hv_Row.Dispose();
				hv_Column.Dispose();
				hv_Label.Dispose();
				hv_LabelWidths.Dispose();
				hv_LabelHeights.Dispose();
				hv_Kth.Dispose();
				hv_LabelLines.Dispose();
				hv_Ascent.Dispose();
				hv_Descent.Dispose();
				hv_LineWidth.Dispose();
				hv_LineHeight.Dispose();
				hv_RowCrossCenter.Dispose();
				hv_ColumnCrossCenter.Dispose();
				hv_ColorBefore.Dispose();
				hv_AngleCross.Dispose();

				throw HDevExpDefaultException1;
			}
		}
		/// <summary>
		/// Builds the camera tuple in the order type, focus, kappa, sx, sy, cx, cy, image_width,
		/// image_height. get_cam_par_names lists the names in the same order, and get_cam_par_data
		/// uses that match to look values up by position.
		/// </summary>
		public static void gen_cam_par_area_scan_division(HTuple hv_Focus, HTuple hv_Kappa,
												HTuple hv_Sx, HTuple hv_Sy, HTuple hv_Cx, HTuple hv_Cy, HTuple hv_ImageWidth,
												HTuple hv_ImageHeight, out HTuple hv_CameraParam)
		{



			// Initialize local and output iconic variables 
			//This procedure generates camera parameters
			//for the area scan division model.
			//
			hv_CameraParam = new HTuple();
			hv_CameraParam.Dispose();
			using (new HDevDisposeHelper())
			{
				hv_CameraParam = new HTuple();
				hv_CameraParam[0] = "area_scan_division";
				// TupleConcat appends each argument in turn after "area_scan_division". Nine
				// values result when each argument holds one value.
				hv_CameraParam = hv_CameraParam.TupleConcat(hv_Focus, hv_Kappa, hv_Sx, hv_Sy,
										  hv_Cx, hv_Cy, hv_ImageWidth, hv_ImageHeight);
			}
			return;
		}

		// Chapter: Development
		// Short Description: Get the data of the fields of a camera parameter tuple for the calibration or image acquisition.
		public static void get_cam_par_data(HTuple hv_CameraParam, HTuple hv_ParamName,
													out HTuple hv_ParamValue)
		{



			HTuple hv_CamParamName = new HTuple(), hv_CameraType = new HTuple();
			HTuple hv_I = new HTuple(), hv_ParamNameCurr = new HTuple();
			HTuple hv_IndicesOfName = new HTuple();
			// Initialize local and output iconic variables 
			hv_ParamValue = new HTuple();
			try
			{
				//This procedure gets the data of the fields from
				//calibration and image acquisition parameter tuples.
				//The names of the parameters to be returned are given
				//by the tuple ParamName. E.g.
				//
				//  gen_cam_par_area_scan_telecentric_division(..., CameraParam)
				//  get_cam_par_data(CameraParam, ['camera_type', 'focus', 'kappa'], Data)
				//
				//will set 'Data[0]' to 'area_scan_telecentric_division',
				//'Data[1]' to the focus and 'Data[2]' to the kappa value.
				//
				//Obtain the names of the parameters in the tuple CameraParam
				//and select the required values.
				hv_CamParamName.Dispose(); hv_CameraType.Dispose();
				// The name list starts with "camera_type", so a name's index in this list is also
				// its index in CameraParam.
				get_cam_par_names(hv_CameraParam, out hv_CameraType, out hv_CamParamName);
				//
				hv_ParamValue.Dispose();
				hv_ParamValue = new HTuple();
				//Loop over the parameters to be returned.
				HTuple end_val16 = (new HTuple(hv_ParamName.TupleLength())) - 1;
				HTuple step_val16 = 1;
				// An empty ParamName gives an empty result. Names may repeat, and each one appends
				// its value again.
				for (hv_I = 0; hv_I.Continue(end_val16, step_val16); hv_I = hv_I.TupleAdd(step_val16))
				{
					hv_ParamNameCurr.Dispose();
					using (new HDevDisposeHelper())
					{
						hv_ParamNameCurr = hv_ParamName.TupleSelect(hv_I);
					}
					//'camera_type' is not one of the parameter names
					//and has to be treated separately.
					if ((int)(new HTuple(hv_ParamNameCurr.TupleEqual("camera_type"))) != 0)
					{
						using (new HDevDisposeHelper())
						{
							{
								HTuple ExpTmpLocalVar_ParamValue = hv_ParamValue.TupleConcat(hv_CameraType);
								hv_ParamValue.Dispose();
								hv_ParamValue = ExpTmpLocalVar_ParamValue;
							}
						}
					}
					else
					{
						hv_IndicesOfName.Dispose();
						using (new HDevDisposeHelper())
						{
							hv_IndicesOfName = hv_CamParamName.TupleFind(hv_ParamNameCurr);
						}
						//Obtain value of given camera parameter.
						if ((int)(new HTuple(hv_IndicesOfName.TupleNotEqual(-1))) != 0)
						{
							using (new HDevDisposeHelper())
							{
								{
									HTuple ExpTmpLocalVar_ParamValue = hv_ParamValue.TupleConcat(hv_CameraParam.TupleSelect(
												hv_IndicesOfName));
									hv_ParamValue.Dispose();
									hv_ParamValue = ExpTmpLocalVar_ParamValue;
								}
							}
						}
						else
						{
							// An unknown name aborts the whole lookup. The catch below releases
							// the locals and rethrows, so values already gathered are not
							// returned.
							throw new HalconException("Unknown camera parameter " + hv_ParamNameCurr);
						}
					}
				}
				hv_CamParamName.Dispose();
				hv_CameraType.Dispose();
				hv_I.Dispose();
				hv_ParamNameCurr.Dispose();
				hv_IndicesOfName.Dispose();

				return;
			}
			catch (HalconException HDevExpDefaultException1)
			{
				hv_CamParamName.Dispose();
				hv_CameraType.Dispose();
				hv_I.Dispose();
				hv_ParamNameCurr.Dispose();
				hv_IndicesOfName.Dispose();

				throw HDevExpDefaultException1;
			}
		}
		// Global variables of the 3D viewer procedures.
		public static HTuple gUsesOpenGL = "true";
		/// <summary>
		/// Alpha given to deselected scene instances while a frame is drawn.
		/// </summary>
		public static HTuple gAlphaDeselected = 0.3;
		/// <summary>
		/// Label colour, then the box flag that disp_message compares with "true".
		/// </summary>
		public static HTuple gLabelsDecor = new HTuple("black").TupleConcat("false");
		/// <summary>
		/// Row and column offset added to every label's position.
		/// </summary>
		public static HTuple gDispObjOffset = new HTuple(0).TupleConcat(0);

		public static void ExpSetGlobalVar_gUsesOpenGL(HTuple val) { gUsesOpenGL = val; }
		public static HTuple ExpGetGlobalVar_gUsesOpenGL() { return gUsesOpenGL; }
		public static void ExpSetGlobalVar_gAlphaDeselected(HTuple val) { gAlphaDeselected = val; }
		public static HTuple ExpGetGlobalVar_gAlphaDeselected() { return gAlphaDeselected; }
		public static void ExpSetGlobalVar_gLabelsDecor(HTuple val) { gLabelsDecor = val; }
		public static HTuple ExpGetGlobalVar_gLabelsDecor() { return gLabelsDecor; }
		public static void ExpSetGlobalVar_gDispObjOffset(HTuple val) { gDispObjOffset = val; }
		public static HTuple ExpGetGlobalVar_gDispObjOffset() { return gDispObjOffset; }

		// Short Description: Write one or more lines of text into the window.
		public static void disp_message(HTuple hv_WindowHandle, HTuple hv_String, HTuple hv_CoordSystem,
			HTuple hv_Row, HTuple hv_Column, HTuple hv_Color, HTuple hv_Box)
		{
			HTuple hv_Row1, hv_Column1, hv_Row2, hv_Column2, hv_R, hv_C, hv_Width, hv_Height;
			HTuple hv_Lines, hv_Ascent, hv_Descent, hv_W, hv_H;
			HTuple hv_MaxWidth = 0, hv_LineHeight = 0, hv_ScaleRow = 1.0, hv_ScaleColumn = 1.0;
			// The image part and the window size together give the image units that one window
			// pixel covers.
			HOperatorSet.GetPart(hv_WindowHandle, out hv_Row1, out hv_Column1, out hv_Row2, out hv_Column2);
			HOperatorSet.GetWindowExtents(hv_WindowHandle, out hv_R, out hv_C, out hv_Width, out hv_Height);
			//Text is measured in window pixels; the part gives the image units of one pixel.
			hv_ScaleRow = ((hv_Row2 - hv_Row1) + 1) / (1.0 * hv_Height);
			hv_ScaleColumn = ((hv_Column2 - hv_Column1) + 1) / (1.0 * hv_Width);
			hv_R = hv_Row;
			hv_C = hv_Column;
			if ((int)(new HTuple(hv_CoordSystem.TupleEqual("window"))) != 0)
			{
				hv_R = hv_Row1 + (hv_Row * hv_ScaleRow);
				hv_C = hv_Column1 + (hv_Column * hv_ScaleColumn);
			}
			split_lines(hv_String, out hv_Lines);
			// Every line is measured. MaxWidth becomes the widest line and LineHeight the tallest,
			// and every line is then spaced by that tallest height.
			for (int i = 0; i < hv_Lines.TupleLength(); i++)
			{
				HOperatorSet.GetStringExtents(hv_WindowHandle, hv_Lines.TupleSelect(i), out hv_Ascent, out hv_Descent, out hv_W, out hv_H);
				hv_MaxWidth = hv_MaxWidth.TupleMax2(hv_W);
				hv_LineHeight = hv_LineHeight.TupleMax2(hv_H);
			}
			if ((int)(new HTuple(hv_Box.TupleEqual("true"))) != 0)
			{
				HRegion ho_Box = new HRegion();
				// The filled box reaches 2 pixels above and 4 to the left of the text. It reaches
				// 2 pixels below the last line and 4 to the right of the widest one, all converted
				// to image units.
				ho_Box.GenRectangle1((double)(hv_R - (2 * hv_ScaleRow)), (double)(hv_C - (4 * hv_ScaleColumn)),
					(double)(hv_R + (((hv_LineHeight * hv_Lines.TupleLength()) + 2) * hv_ScaleRow)),
					(double)(hv_C + ((hv_MaxWidth + 4) * hv_ScaleColumn)));
				HOperatorSet.SetDraw(hv_WindowHandle, "fill");
				HOperatorSet.SetColor(hv_WindowHandle, "light gray");
				HOperatorSet.DispObj(ho_Box, hv_WindowHandle);
			}
			for (int i = 0; i < hv_Lines.TupleLength(); i++)
			{
				//An empty Color keeps the current one; colors repeat over the lines.
				if (hv_Color.TupleLength() > 0)
				{
					HOperatorSet.SetColor(hv_WindowHandle, hv_Color.TupleSelect(i % hv_Color.TupleLength()));
				}
				// Line i starts i times the line height below the first, and all lines share the
				// same column.
				HOperatorSet.SetTposition(hv_WindowHandle, hv_R + ((hv_LineHeight * i) * hv_ScaleRow), hv_C);
				HOperatorSet.WriteString(hv_WindowHandle, hv_Lines.TupleSelect(i));
			}
		}

		// Short Description: Each element of a text tuple split into its lines.
		private static void split_lines(HTuple hv_String, out HTuple hv_Lines)
		{
			HTuple hv_Parts;
			hv_Lines = new HTuple();
			for (int i = 0; i < hv_String.TupleLength(); i++)
			{
				// Each element is turned into a string before splitting, so numbers work too. For
				// example, ["a\nb", 5] gives ["a","b","5"], and an empty input gives an empty
				// tuple.
				HOperatorSet.TupleSplit(hv_String.TupleSelect(i).ToString(), "\n", out hv_Parts);
				hv_Lines = hv_Lines.TupleConcat(hv_Parts);
			}
		}

		// Short Description: Display the title at the top left and the information at the bottom left.
		public static void disp_title_and_information(HTuple hv_WindowHandle, HTuple hv_Title, HTuple hv_Information)
		{
			HTuple hv_R, hv_C, hv_Width, hv_Height, hv_Ascent, hv_Descent, hv_W, hv_H, hv_Lines;
			HOperatorSet.GetWindowExtents(hv_WindowHandle, out hv_R, out hv_C, out hv_Width, out hv_Height);
			if (hv_Title.TupleLength() > 0)
			{
				// The title is placed 12 window pixels from the top and from the left, in black
				// without a box.
				disp_message(hv_WindowHandle, hv_Title, "window", 12, 12, "black", "false");
			}
			split_lines(hv_Information, out hv_Lines);
			if (hv_Lines.TupleLength() > 0)
			{
				HOperatorSet.GetStringExtents(hv_WindowHandle, hv_Lines.TupleSelect(0), out hv_Ascent, out hv_Descent, out hv_W, out hv_H);
				// The block is placed so that it ends 12 pixels above the bottom, using the height
				// of the first line for all lines. For example, a height of 600 with 3 lines of 16
				// pixels gives a starting row of 600 - 12 - 48 = 540.
				disp_message(hv_WindowHandle, hv_Lines, "window", hv_Height - 12 - (hv_H * hv_Lines.TupleLength()), 12, "black", "false");
			}
		}

		// Short Description: The Continue button's text and rectangle (window coordinates).
		private static void get_continue_button(HTuple hv_WindowHandle, out HTuple hv_Text, out HTuple hv_Row1,
			out HTuple hv_Column1, out HTuple hv_Row2, out HTuple hv_Column2)
		{
			HTuple hv_R, hv_C, hv_Width, hv_Height, hv_Ascent, hv_Descent, hv_W, hv_H;
			// The surrounding spaces add padding inside the drawn box.
			hv_Text = " Continue ";
			HOperatorSet.GetWindowExtents(hv_WindowHandle, out hv_R, out hv_C, out hv_Width, out hv_Height);
			HOperatorSet.GetStringExtents(hv_WindowHandle, hv_Text, out hv_Ascent, out hv_Descent, out hv_W, out hv_H);
			// The box sits 12 pixels from the bottom and right edges. For example, in an 800x600
			// window, text 70 wide and 16 high gives rows 572 to 590 and columns 718 to 792.
			// visualize_object_model_3d uses this same rectangle for its hit test.
			hv_Row1 = hv_Height - hv_H - 12;
			hv_Column1 = hv_Width - hv_W - 12;
			hv_Row2 = hv_Row1 + hv_H + 2;
			hv_Column2 = hv_Column1 + hv_W + 4;
		}

		// Short Description: Display a boxed Continue button at the bottom right.
		public static void disp_continue_button(HTuple hv_WindowHandle)
		{
			HTuple hv_Text, hv_Row1, hv_Column1, hv_Row2, hv_Column2;
			get_continue_button(hv_WindowHandle, out hv_Text, out hv_Row1, out hv_Column1, out hv_Row2, out hv_Column2);
			// The rectangle's top-left corner becomes the text position. disp_message adds its own
			// margins around the box.
			disp_message(hv_WindowHandle, hv_Text, "window", hv_Row1, hv_Column1, "black", "true");
		}

		// Short Description: Display the object models projected with their poses, without OpenGL.
		public static void disp_object_model_no_opengl(out HObject ho_ModelContours, HTuple hv_ObjectModel3DID,
			HTuple hv_GenParamName, HTuple hv_GenParamValue, HTuple hv_WindowHandle, HTuple hv_CamParam, HTuple hv_Poses)
		{
			HObject ho_Contours;
			HTuple hv_Color, hv_Index;
			HOperatorSet.GenEmptyObj(out ho_ModelContours);
			for (int i = 0; i < hv_ObjectModel3DID.TupleLength(); i++)
			{
				// Each model is projected with its own 7-value slice of Poses.
				HOperatorSet.ProjectObjectModel3d(out ho_Contours, hv_ObjectModel3DID.TupleSelect(i), hv_CamParam,
					hv_Poses.TupleSelectRange(i * 7, (i * 7) + 6), new HTuple(), new HTuple());
				//"color_<index>" sets the color of one model, "color" that of all.
				hv_Color = "green";
				// The default colour is green. A "color" entry applies to every model, and a
				// "color_<i>" entry overrides it for model i. Only the first matching entry is
				// used in each case.
				hv_Index = hv_GenParamName.TupleFind("color");
				if ((int)(new HTuple(hv_Index.TupleNotEqual(-1))) != 0)
				{
					hv_Color = hv_GenParamValue.TupleSelect(hv_Index.TupleSelect(0));
				}
				hv_Index = hv_GenParamName.TupleFind("color_" + new HTuple(i));
				if ((int)(new HTuple(hv_Index.TupleNotEqual(-1))) != 0)
				{
					hv_Color = hv_GenParamValue.TupleSelect(hv_Index.TupleSelect(0));
				}
				HOperatorSet.SetColor(hv_WindowHandle, hv_Color);
				HOperatorSet.DispObj(ho_Contours, hv_WindowHandle);
				// Each model's contours are both drawn and appended to the output object.
				HOperatorSet.ConcatObj(ho_ModelContours, ho_Contours, out ho_ModelContours);
			}
		}

		// Short Description: Get the camera type and the names of the camera parameters, in tuple order.
		public static void get_cam_par_names(HTuple hv_CameraParam, out HTuple hv_CameraType, out HTuple hv_ParamNames)
		{
			hv_CameraType = hv_CameraParam.TupleSelect(0);
			// Only the two division types are accepted, and they share one list of names. Any
			// other type throws.
			if ((int)((new HTuple(hv_CameraType.TupleEqual("area_scan_division"))).TupleOr(
				new HTuple(hv_CameraType.TupleEqual("area_scan_telecentric_division")))) != 0)
			{
				hv_ParamNames = new HTuple("camera_type").TupleConcat("focus", "kappa", "sx", "sy", "cx", "cy",
					"image_width", "image_height");
			}
			else
			{
				throw new HalconException("Unknown camera type " + hv_CameraType);
			}
		}

		// Short Description: Project an image point onto the virtual trackball.
		public static void project_point_on_trackball(HTuple hv_X, HTuple hv_Y, HTuple hv_VirtualTrackball,
			HTuple hv_TrackballSize, out HTuple hv_V)
		{
			HTuple hv_R, hv_Z;
			// R is the distance of the point from the trackball centre.
			hv_R = ((hv_X * hv_X) + (hv_Y * hv_Y)).TupleSqrt();
			if ((int)(new HTuple(hv_VirtualTrackball.TupleEqual("shoemake"))) != 0)
			{
				//Sphere within the trackball, 0 outside.
				hv_Z = 0.0;
				if ((int)(new HTuple(hv_R.TupleGreater(hv_TrackballSize))) == 0)
				{
					// Inside the trackball the point is lifted onto a sphere of radius
					// TrackballSize. For example, size 1 and R 0.6 give Z 0.8.
					hv_Z = ((hv_TrackballSize * hv_TrackballSize) - (hv_R * hv_R)).TupleSqrt();
				}
			}
			else if ((int)(new HTuple(hv_VirtualTrackball.TupleEqual("bell"))) != 0)
			{
				//Sphere within, hyperbolic sheet outside.
				if ((int)(new HTuple(hv_R.TupleLess(hv_TrackballSize * 0.70710678))) != 0)
				{
					hv_Z = ((hv_TrackballSize * hv_TrackballSize) - (hv_R * hv_R)).TupleSqrt();
				}
				else
				{
					hv_Z = (hv_TrackballSize * hv_TrackballSize) / (2.0 * hv_R);
				}
			}
			else
			{
				throw new HalconException("Unknown trackball " + hv_VirtualTrackball);
			}
			// The result is the vector [X, Y, Z]. Callers treat it as a point above or on the
			// trackball surface.
			hv_V = hv_X.TupleConcat(hv_Y, hv_Z);
		}

		// Short Description: Interactively view 3D object models; a left drag rotates them, Continue ends.
		public static void visualize_object_model_3d(HTuple hv_WindowHandle, HTuple hv_ObjectModel3D,
			HTuple hv_CamParam, HTuple hv_PoseIn, HTuple hv_GenParamName, HTuple hv_GenParamValue,
			HTuple hv_Title, HTuple hv_Label, HTuple hv_Information, out HTuple hv_PoseOut)
		{
			HTuple hv_R, hv_C, hv_Width, hv_Height, hv_CamParamWin, hv_Center, hv_Diameter, hv_Distance;
			HTuple hv_Poses, hv_Scene3D, hv_CameraIndex, hv_Instances, hv_Labels, hv_Num, hv_HomMat3D;
			HTuple hv_X, hv_Y, hv_Z, hv_RotationCenter = new HTuple(), hv_TrackballRadius, hv_TrackballCenterRow, hv_TrackballCenterCol;
			HTuple hv_Text, hv_BRow1, hv_BColumn1, hv_BRow2, hv_BColumn2, hv_Row = 0, hv_Column = 0, hv_Button = 0;
			HTuple hv_LastRow = 0, hv_LastColumn = 0, hv_LastButton = 0, hv_Quat, hv_PoseRot, hv_Pose;
			HTuple hv_ToCenter, hv_FromCenter, hv_Exception;
			bool dragging = false, redraw = true;
			HOperatorSet.GetWindowExtents(hv_WindowHandle, out hv_R, out hv_C, out hv_Width, out hv_Height);
			// With the part set to the full window, image coordinates equal window pixels.
			// disp_message's scale is then 1, and mouse positions can be compared directly with
			// the Continue button's window rectangle.
			HOperatorSet.SetPart(hv_WindowHandle, 0, 0, hv_Height - 1, hv_Width - 1);
			//The camera fits the window.
			if ((int)(new HTuple(hv_CamParam.TupleLength()).TupleEqual(0)) != 0)
			{
				// The default camera has focus 0.06, no distortion and 8.5e-6 pixel size, with its
				// principal point at the window centre and an image size equal to the window.
				gen_cam_par_area_scan_division(0.06, 0, 8.5e-6, 8.5e-6, hv_Width / 2.0, hv_Height / 2.0, hv_Width, hv_Height, out hv_CamParamWin);
			}
			else
			{
				// A given camera is passed on with the window's width and height as its
				// image_width and image_height.
				set_cam_par_data(hv_CamParam, new HTuple("image_width").TupleConcat("image_height"),
					hv_Width.TupleConcat(hv_Height), out hv_CamParamWin);
			}
			hv_Num = hv_ObjectModel3D.TupleLength();
			//Without a pose, the models' centre is put in front of the camera so that their diameter fits.
			hv_Poses = hv_PoseIn;
			if ((int)(new HTuple(hv_PoseIn.TupleLength()).TupleEqual(0)) != 0)
			{
				// Only the first model's centre and diameter decide the starting placement of all
				// models.
				HOperatorSet.GetObjectModel3dParams(hv_ObjectModel3D.TupleSelect(0), "center", out hv_Center);
				HOperatorSet.GetObjectModel3dParams(hv_ObjectModel3D.TupleSelect(0), "diameter", out hv_Diameter);
				// The distance is chosen so the first model's diameter spans 60 percent of the
				// shorter window side. For example, diameter 0.1, focus 0.06, pixel size 8.5e-6
				// and a 600-pixel side give about 1.96. At that distance, 0.1*0.06/(1.96*8.5e-6)
				// is about 360 pixels.
				hv_Distance = (hv_Diameter * hv_CamParamWin.TupleSelect(1)) / ((0.6 * Math.Min((double)hv_Width, (double)hv_Height)) * hv_CamParamWin.TupleSelect(3));
				// The translation moves the model centre to (0, 0, Distance). The pose has no
				// rotation and pose type 0.
				hv_PoseIn = (new HTuple(0.0) - hv_Center.TupleSelect(0)).TupleConcat(new HTuple(0.0) - hv_Center.TupleSelect(1),
					hv_Distance - hv_Center.TupleSelect(2), 0, 0, 0, 0);
			}
			// A single 7-value pose is repeated once per model. Any other PoseIn is used as given
			// and must hold 7 values per model.
			if ((int)(new HTuple(hv_PoseIn.TupleLength()).TupleEqual(7)) != 0)
			{
				hv_Poses = new HTuple();
				for (int i = 0; i < (int)hv_Num; i++)
				{
					hv_Poses = hv_Poses.TupleConcat(hv_PoseIn);
				}
			}
			//The models turn about the mean of their centres, in camera coordinates.
			for (int i = 0; i < (int)hv_Num; i++)
			{
				HOperatorSet.GetObjectModel3dParams(hv_ObjectModel3D.TupleSelect(i), "center", out hv_Center);
				HOperatorSet.PoseToHomMat3d(hv_Poses.TupleSelectRange(i * 7, (i * 7) + 6), out hv_HomMat3D);
				HOperatorSet.AffineTransPoint3d(hv_HomMat3D, hv_Center.TupleSelect(0), hv_Center.TupleSelect(1),
					hv_Center.TupleSelect(2), out hv_X, out hv_Y, out hv_Z);
				// The transformed centres are summed and then averaged. For example, centres at z
				// 1 and z 3 give a rotation centre at z 2.
				hv_RotationCenter = (hv_RotationCenter.TupleLength() == 0) ? hv_X.TupleConcat(hv_Y, hv_Z)
					: hv_RotationCenter + hv_X.TupleConcat(hv_Y, hv_Z);
			}
			hv_RotationCenter = hv_RotationCenter / (1.0 * hv_Num);
			// ToCenter translates by the rotation centre and FromCenter by its negative; both have
			// no rotation.
			hv_ToCenter = hv_RotationCenter.TupleConcat(0, 0, 0, 0);
			hv_FromCenter = (new HTuple(0.0) - hv_RotationCenter).TupleConcat(0, 0, 0, 0);
			HOperatorSet.CreateScene3d(out hv_Scene3D);
			HOperatorSet.AddScene3dCamera(hv_Scene3D, hv_CamParamWin, out hv_CameraIndex);
			HOperatorSet.AddScene3dInstance(hv_Scene3D, hv_ObjectModel3D, hv_Poses, out hv_Instances);
			hv_Labels = hv_Label;
			if ((int)(new HTuple(hv_Label.TupleLength()).TupleEqual(0)) != 0)
			{
				// A 0 makes dump_image_output skip all labels.
				hv_Labels = 0;
			}
			// For example, an 800x600 window gives a trackball radius of 240 centred at (300,
			// 400).
			hv_TrackballRadius = 0.4 * Math.Min((double)hv_Width, (double)hv_Height);
			hv_TrackballCenterRow = hv_Height / 2.0;
			hv_TrackballCenterCol = hv_Width / 2.0;
			get_continue_button(hv_WindowHandle, out hv_Text, out hv_BRow1, out hv_BColumn1, out hv_BRow2, out hv_BColumn2);
			HImage ho_Background = new HImage();
			// A new byte image starts at 0. ScaleImage(1, 230) then adds 230 to every pixel, so
			// the background is a uniform light gray.
			ho_Background.GenImageConst("byte", (int)hv_Width, (int)hv_Height);
			ho_Background = ho_Background.ScaleImage(1, 230);
			while (true)
			{
				if (redraw)
				{
					// The latest poses are pushed into the scene before each redraw. Redraws
					// happen only when the state has changed.
					HOperatorSet.SetScene3dInstancePose(hv_Scene3D, hv_Instances, hv_Poses);
					// All alphas are 1.0 and all models are selected, so the full-scene branch is
					// taken. The background is shown as a gray image. The trackball circle shows
					// only while dragging, and the Continue button is always drawn.
					dump_image_output(ho_Background, hv_WindowHandle, hv_Scene3D, HTuple.TupleGenConst(hv_Num, 1.0),
						hv_ObjectModel3D, hv_GenParamName, hv_GenParamValue, hv_CamParamWin, hv_Poses, 0, hv_Title,
						hv_Information, hv_Labels, dragging ? 1 : 0, "true", hv_TrackballCenterRow, hv_TrackballCenterCol,
						hv_TrackballRadius, HTuple.TupleGenConst(hv_Num, 1), 0, hv_RotationCenter);
					redraw = false;
				}
				// The mouse is polled about every 10 milliseconds.
				System.Threading.Thread.Sleep(10);
				try
				{
					HOperatorSet.GetMpositionSubPix(hv_WindowHandle, out hv_Row, out hv_Column, out hv_Button);
				}
				catch (HalconException HDevExpDefaultException1)
				{
					//Outside the window there is no input; any other error ends the viewer.
					HDevExpDefaultException1.ToHTuple(out hv_Exception);
					if ((int)(new HTuple(((hv_Exception.TupleSelect(0))).TupleNotEqual(2454))) != 0)
					{
						throw HDevExpDefaultException1;
					}
					// Treating the button as released means that leaving the window during a drag
					// ends the drag below.
					hv_Button = 0;
				}
				// Only a fresh press counts, when the button is now 1 and was not 1 in the
				// previous poll. Holding the button does not trigger another press.
				if ((int)hv_Button == 1 && (int)hv_LastButton != 1)
				{
					//A click on Continue ends the viewer; any other press starts a rotation.
					if ((double)hv_Row >= (double)hv_BRow1 && (double)hv_Row <= (double)hv_BRow2 &&
						(double)hv_Column >= (double)hv_BColumn1 && (double)hv_Column <= (double)hv_BColumn2)
					{
						// Leaving the loop clears the scene and returns the current poses.
						break;
					}
					dragging = true;
					redraw = true;
				}
				else if ((int)hv_Button == 1 && dragging && (int)(hv_Row.TupleConcat(hv_Column).TupleEqual(hv_LastRow.TupleConcat(hv_LastColumn))) == 0)
				{
					//The trackball's z axis points to the viewer, so the front of the models follows the pointer.
					trackball((hv_TrackballCenterCol - hv_LastColumn) / hv_TrackballRadius, (hv_TrackballCenterRow - hv_LastRow) / hv_TrackballRadius,
						(hv_TrackballCenterCol - hv_Column) / hv_TrackballRadius, (hv_TrackballCenterRow - hv_Row) / hv_TrackballRadius,
						"shoemake", 1.0, 1.0, out hv_Quat);
					// Before this, trackball received positions relative to the trackball centre,
					// divided by its radius. For example, a pointer 120 pixels left of the centre
					// with radius 240 gives 0.5. The rotation from the last position to the
					// current one comes back as a quaternion and is turned into a pose here.
					HOperatorSet.QuatToPose(hv_Quat, out hv_PoseRot);
					HTuple hv_NewPoses = new HTuple();
					for (int i = 0; i < (int)hv_Num; i++)
					{
						// Each pose first moves its model so the rotation centre lies at the
						// origin, then applies the rotation, then moves it back. The models
						// therefore turn about the rotation centre.
						HOperatorSet.PoseCompose(hv_FromCenter, hv_Poses.TupleSelectRange(i * 7, (i * 7) + 6), out hv_Pose);
						HOperatorSet.PoseCompose(hv_PoseRot, hv_Pose, out hv_Pose);
						HOperatorSet.PoseCompose(hv_ToCenter, hv_Pose, out hv_Pose);
						hv_NewPoses = hv_NewPoses.TupleConcat(hv_Pose);
					}
					hv_Poses = hv_NewPoses;
					redraw = true;
				}
				else if ((int)hv_Button != 1 && dragging)
				{
					dragging = false;
					redraw = true;
				}
				// Each move rotates only from the previous position to the current one, so the
				// rotations add up in Poses during a drag.
				hv_LastButton = hv_Button;
				hv_LastRow = hv_Row;
				hv_LastColumn = hv_Column;
			}
			// The scene is cleared before returning, and PoseOut receives the last poses.
			HOperatorSet.ClearScene3d(hv_Scene3D);
			hv_PoseOut = hv_Poses;
		}
	}
}
