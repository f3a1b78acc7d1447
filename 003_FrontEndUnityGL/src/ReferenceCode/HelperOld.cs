/*
 * Static helpers for a Unity front end, with no shared state. They cover texture pixel work (alpha
 * floor, separable Gaussian blur, cropping to opaque bounds, colour share), projectile math with
 * angles in degrees, and hue/saturation/value conversion. They also recurse over Transform
 * hierarchies to find objects, collect components and switch physics, colliders and layers, and
 * they provide string escaping, URL forming and random picks. Sq feeds the parabola formulas and
 * Random feeds RandomizeList; every other method stands alone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace FrontEnd.UnityGL.ReferenceCode
{
	// ------------------------------------------------------------

	public static class HelperOld
	{
		/// <summary>
		/// Only pixels that are partly transparent (0 &lt; a &lt; fMinAlpha) are raised to
		/// fMinAlpha, so fully transparent pixels stay invisible. The texture is written back and
		/// uploaded only when something changed, and mipmaps are not recalculated.
		/// </summary>
		public static void ApplyMinAlpha(Texture2D tx, float fMinAlpha)
		{
			var aCols = tx.GetPixels();

			bool bChg = false;
			for(int i = 0; i < aCols.Length; i++)
			{
				if(aCols[i].a > 0 && aCols[i].a < fMinAlpha)
				{
					aCols[i].a = fMinAlpha;
					bChg = true;
				}
			}

			if(bChg)
			{
				tx.SetPixels(aCols);
				tx.Apply(false);
			}
		}

		/// <summary>
		/// Runs a separable Gaussian blur: a horizontal pass into aCol, then a vertical pass over
		/// that result into aCol2, which is returned. srcCol is left untouched.
		/// </summary>
		public static Color[] Blur(Color[] srcCol,int width,int height,int radius)
		{
			var aK = new float[radius*2 + 1];

			// The radius doubles as sigma, so after normalising the outermost weight is exp(-0.5),
			// about 0.61 of the centre weight. The factor n cancels in the normalisation below.
			var m = 1.0f / (2.0f * radius * radius);
			var n = 1.0f / Mathf.Sqrt(2.0f * Mathf.PI * radius * radius);
			float step = 1.0f;

			float off = -radius;
			float fSum = 0;
			for(int i = 0;i < aK.Length;i++)
			{
				float x = off * step;
				aK[i] = n * Mathf.Exp(-x * x * m);
				fSum += aK[i];
				off += 1.0f;
			}

			// Dividing by the sum makes the weights add up to 1, so flat regions keep their
			// brightness.
			for(int i = 0;i < aK.Length;i++)
				aK[i] /= fSum;

			Color[] aCol = new Color[width * height];
			Color[] aCol2 = new Color[width * height];

			for(int y = 0;y < height;y++)
			{
				for (int x = 0;x < width;x++)
				{
					var col = new Color(0,0,0,1);

					for(int i = 0;i < aK.Length; i++)
					{
						// Samples past the left or right edge are clamped to the edge pixel rather
						// than skipped. This keeps the weight total at 1 near the borders.
						int idx = Mathf.Clamp(x + i - radius,0,width-1);
						int idy = y;

						// attention: idx & idy since we cannot create a matrix (unity does not allow)
						Color c2 = srcCol[(idy * width) + idx];
						col += (c2 * aK[i]);
					}

					// limited sample -> loses alpha
					col.a = srcCol[(y * width) + x].a;

					// Alpha is not blurred; each output pixel keeps the alpha of the same source
					// pixel.
					aCol[(y * width) + x] = col;
				}
			}

			for(int y = 0;y < height; y++)
			{
				int idy = y;

				for(int x = 0;x < width;x++)
				{
					var col = new Color(0,0,0,1);

					for(int i = 0;i < aK.Length; i++)
					{
						// attention: idx & idy since we cannot create a matrix (unity does not allow)
						int idx = x;
						// Rows are clamped in the same way as columns in the first pass. This pass
						// reads the horizontally blurred buffer, which is what turns the two
						// passes into a 2D blur.
						int idy2 = Mathf.Clamp(idy + i - radius,0,height-1);

						Color c2 = aCol[(idy2 * width) + idx];
						col += (c2 * aK[i]);
					}

					// limited sample -> loses alpha
					col.a = aCol[(idy * width) + x].a;

					aCol2[(idy * width) + x] = col;
				}
			}

			return aCol2;
		}

		/// <summary>
		/// Returns the launch angle in degrees that lands at horizontal distance fS and height fH
		/// for speed fVo and gravity fG. Writing t for tan(angle) gives the quadratic t² + a·t + b
		/// = 0, solved below.
		/// </summary>
		public static float CalcParabolicAngle(float fVo,float fH,float fS,float fG)
		{
			float h2 = (fG * fS * fS) / (-2.0f * fVo * fVo);
			float a = fS/h2;
			float b = (h2 - fH) / h2;
			// A negative discriminant means the target is out of reach at this speed, and the
			// method returns -1.
			float d = Sq(a/2f) - b;

			if(d >= 0)
			{
				float root = Mathf.Sqrt(d);
				float j = (-a/2f) + root;
				float k = (-a/2f) - root;
				
				float c = 180.0f/Mathf.PI;
				float n = c * Mathf.Atan(j);
				float n2 = c * Mathf.Atan(k);
				
				// Because root is at least 0, k is at most j and n2 is at most n. Where both
				// angles are positive, the one nearer 45° wins, and n2 (the flatter one) wins on a
				// tie. Example: fVo=10, fG=9.81, fS=10, fH=0 gives 50.6° and 39.4°, both 5.6° from
				// 45°, so 39.4° is returned.
				if((n < 0 && n2 > 0))
					return (n2);
				if((n2 < 0 && n > 0))
					return (n);

				if((n2 > 0 && n > 0))
					return (Mathf.Abs(n - 45f) >= Mathf.Abs(n2-45f)) ? n2 : n;
			}

			return -1;
		}

		/// <summary>
		/// Solves -fG/2·t² + fVo·sin(fA)·t - fH = 0 for the time at which the height fH is reached.
		/// The root whose horizontal distance fVo·t·cos(fA) best matches fS is returned. rDiff
		/// receives that distance error, and it is 0 when the match is within 0.01.
		/// </summary>
		public static float CalcParabolicFlightTime(float fVo,float fA,float fH,float fS,float fG,ref float rDiff)
		{
			fA *= 0.01745329f;
			var a = -fG/2.0f;
			var b = fVo * Mathf.Sin(fA);
			var c = -fH;
			// This is the discriminant divided by 4a², so Sqrt(n) is the half-distance between the
			// roots. When n is negative the height is never reached; -1 is returned and rDiff
			// keeps its old value.
			var n = ((b * b) - (4.0f * a * c)) / (4.0f * a * a);

			if(n < 0)
				return (-1);

			float r = (-b/(2.0f*a)) + Mathf.Sqrt(n);
			float r2 = (-b/(2.0f*a)) - Mathf.Sqrt(n);
			float chk = fVo * r * Mathf.Cos(fA);
			float chk2 = fVo * r2 * Mathf.Cos(fA);
			rDiff = 0f;

			if(Mathf.Abs(chk - fS) < 0.01f)
				return r;
			if(Mathf.Abs(chk2 - fS) < 0.01f)
				return (r2);

			float rTime = -1f;

			if(Mathf.Abs(chk - fS) < Mathf.Abs(chk2 - fS))
			{
				rTime = r;
				rDiff = Mathf.Abs(chk - fS);
			}
			else
			{
				rTime = r2;
				rDiff = Mathf.Abs(chk2 - fS);
			}

			return (rTime);
		}

		/// <summary>
		/// Solves the trajectory height y = x·tan(A) - g·x²/(2·v²·cos²A) for v. chk is 1/v².
		/// Example: fX=10, fH=0, fA=45, fG=9.81 gives chk of about 0.0102, so the result is about
		/// 9.9.
		/// </summary>
		public static float CalcParabolicV0(float fX,float fH,float fA,float fG)
		{
			fA *= 0.01745329f;
			// formel nach v0 umgestellt aus: http://de.wikipedia.org/wiki/Wurfparabel
			float chk = (fH - Mathf.Tan(fA) * fX) / (-fG * fX * fX) * Sq(Mathf.Cos(fA)) * 2f;
			// A negative 1/v² means no speed reaches the target at this angle, and 0 is returned.
			if(chk < 0)
				return (0);
			return (1f / Mathf.Sqrt(chk));
		}

		/// <summary>
		/// Vector3 is a struct, so the caller's vector is not modified; a copy with y = 0 is
		/// returned.
		/// </summary>
		public static Vector3 ClearedY(this Vector3 vc)
		{
			vc.y = 0;
			return (vc);
		}

		/// <summary>
		/// The result is RGB24, so alpha is dropped. Pixels inside the crop box but below ATOL keep
		/// the default clear colour. The caller's reference is replaced and the old texture is left
		/// as it was; a texture with no pixel above ATOL is left in place.
		/// </summary>
		public static void CropTransparent(ref Texture2D rTx)
		{
			Debug.Log("CropTransparent");

			const float ATOL = 0.00001f;

			// The bounds start inverted, so x2 stays -1 only when no pixel has alpha above ATOL.
			int x1 = 9999,x2 = -1;
			int y1 = 9999,y2 = -1;

			var aCol = rTx.GetPixels();
			for(int y = 0;y < rTx.height;y++)
			{
				for(int x = 0;x < rTx.width;x++)
				{
					if(aCol[(y * rTx.width) + x].a > ATOL)
					{
						if(x < x1)
							x1 = x;
						if(x > x2)
							x2 = x;

						if(y < y1)
							y1 = y;
						if(y > y2)
							y2 = y;
					}
				}
			}

			// Example: in a 4×4 texture where only (1,2) and (2,3) are opaque, the bounds are 1/2
			// and 2/3, giving a 2×2 result. Rows follow GetPixels order, starting from the bottom.
			Debug.Log("x1/x2/y1/y2: " + x1 + "/" + x2 + " // " + y1 + "/" + y2);

			if(x2 < 0)
				return;

			int iWidth = x2 - x1 + 1;
			int iHeight = y2 - y1 + 1;

			Debug.Log("wh: " + iWidth + "/" + iHeight);
			var aCol2 = new Color[iWidth * iHeight];
			var tx2 = new Texture2D(iWidth,iHeight,TextureFormat.RGB24,false);

			for(int y = y1;y <= y2;y++)
			{
				for(int x = x1;x <= x2;x++)
				{
					if(aCol[(y * rTx.width) + x].a > ATOL)
					{
						aCol2[((y-y1) * tx2.width) + (x-x1)] = aCol[(y * rTx.width) + x];
					}
				}
			}

			tx2.SetPixels(aCol2,0);
			tx2.Apply();

			rTx = tx2;
		}

		/// <summary>
		/// Converts control characters to escape sequences.
		/// </summary>
		public static string EscapeToLiteral(string s)
		{
			s = s.Replace("\t","\\t");
			s = s.Replace("\n","\\n");
			s = s.Replace("\r","\\r");
			s = s.Replace("\a","\\a");
			s = s.Replace("\b","\\b");
			s = s.Replace("\f","\\f");
			s = s.Replace("\v","\\v");
			s = s.Replace("\0","\\0");

			return s;
		}

		/// <summary>
		/// Finds the child.
		/// </summary>
		public static GameObject FindChild(GameObject obj,string strName)
		{
			// Without a parent, the first segment is looked up as a root-level object. The whole
			// string is passed to GameObject.Find, path included.
			if(obj == null)
				return (GameObject.Find("/" + strName));

			string strNo;

			int ind = strName.IndexOf('/',0);
			if(ind == -1)
				strNo = strName;
			else
				strNo = strName.Substring(0,ind);

			foreach(Transform trc in obj.transform)
			{
				if(trc.gameObject.name == strNo)
				{
					// A trailing slash, as in "A/", leaves an empty rest, so A itself is returned.
					string strRest = ind == -1 ? string.Empty :strName.Substring(ind + 1,strName.Length - (ind+1));

					if(strRest.Length > 0)
						return (FindChild(trc.gameObject,strRest));

					return (trc.gameObject);
				}
			}

			return null;
		}

		/// <summary>
		/// Searches the next gameobject by given name.
		/// </summary>
		public static GameObject FindChildByName(GameObject _root,string _name)
		{
			GameObject res = null;
			if (_root.name.Equals(_name)) return _root; 
			foreach(Transform t in _root.transform)
			{
				res = FindChildByName(t.gameObject, _name);
				if(null != res)  return res; 
			}
			return res; 
		}

		public static Transform FindTransformByName(string _name, Transform _root)
		{
			Transform res = null;
			if (_root.name.Equals(_name)) return _root;
			foreach (Transform t in _root)
			{
				res = FindTransformByName(_name, t);
				if (null != res) return res;
			}
			return res;
		}

		/// <summary>
		/// Forms the relative url.
		/// </summary>
		public static string FormUrl(string strFile,bool bUseEditorSwitch = false)
		{
			strFile = strFile.Replace("\\","/");

			// enable for dbg:
			if(Application.isEditor && bUseEditorSwitch)
			{
				string strCurDir = Directory.GetCurrentDirectory().Replace("\\","/");
				strFile = "file://" + strCurDir + "/unity_export/" + strFile;
				return strFile;
			}

			string res = strFile;

			// ultimate fix (avoid any additional string transfer)
			if(res.StartsWith("file://") || res.StartsWith("http://"))
				return (res);

			return (res.Insert(0,Application.isEditor ? "file://" : "http://"));
		}

		/// <summary>
		/// Gets the child list.
		/// </summary>
		public static void GetChildList(GameObject goParent,bool bRecursive,ref List<GameObject> list)
		{
			foreach(Transform trc in goParent.transform)
			{
				list.Add(trc.gameObject);

				if(bRecursive)
					GetChildList(trc.gameObject,true,ref list);
			}
		}

		/// <summary>
		/// Returns color portion by tolerance
		/// </summary>
		public static float GetColorPortion(Color[] aCols,Color colRef,float fTol)
		{
			int iCount = 0;
			int iCountIn = 0;
			for(int i = 0;i < aCols.Length;i++)
			{
				if(aCols[i].a > 0.5f)
				{
					if(Mathf.Abs(colRef.r - aCols[i].r) < fTol &&
					   Mathf.Abs(colRef.g - aCols[i].g) < fTol &&
					   Mathf.Abs(colRef.b - aCols[i].b) < fTol)
					{
						iCount++;
					}
					iCountIn++;
				}
			}

			if(iCountIn > 0)
				return ((float)iCount / (float)iCountIn);

			return (0);
		}

		/// <summary>
		/// Appends obj's own components, then those of every descendant in pre-order. rList is not
		/// cleared.
		/// </summary>
		public static void GetComponents<T>(GameObject obj,ref List<T> rList) where T : Component
		{
			rList.AddRange(obj.GetComponents<T>());

			foreach(Transform trc in obj.transform)
				GetComponents<T>(trc.gameObject,ref rList);
		}

		/// <summary>
		/// Hues to RGB.
		/// </summary>
		public static void HSLtoRGB(float h,float s,float v,ref float r,ref float g,ref float b)
		{
			h *= 360;
			h = Mathf.Clamp(h,0.0f,359.9999f);
			if(s < 0.0f) s = 0.0f; if(v < 0.0f) v = 0.0f; if(s > 1.0f) s = 1.0f; if(v > 1.0f) v = 1.0f;

			float fR,fG,fB;

			float hDec = h/60.0f;
			int   iOff = (int)hDec;

			float cS1  = (hDec-(float)iOff);

			float mC1  = v * (1.0f - (s));
			float mC2  = v * (1.0f - (s * cS1));
			float mC3  = v * (1.0f - (s * (1.0f - cS1)));

			switch(iOff)
			{
			case 0: fR = v; fG = mC3; fB = mC1; break;
			case 1: fR = mC2; fG = v; fB = mC1; break;
			case 2: fR = mC1; fG = v; fB = mC3; break;
			case 3: fR = mC1; fG = mC2; fB =  v; break;
			case 4: fR = mC3; fG = mC1; fB =  v; break;
			default: fR = v; fG = mC1; fB = mC2; break;
			}

			r = fR; g = fG; b = fB;
		}

		/// <summary>
		/// GetComponent returns only the first component of each kind, so an object with two
		/// colliders keeps one. Destroy is deferred by Unity, so the components remain until the
		/// end of the frame.
		/// </summary>
		public static void HierarchicalClearRigidBody(GameObject obj)
		{
			var c = obj.GetComponent<CharacterJoint>();
			if(c != null)
				GameObject.Destroy(c);

			var r = obj.GetComponent<Rigidbody>();
			if(r != null)
				GameObject.Destroy(r);

			var co = obj.GetComponent<Collider>();
			if(co != null)
				GameObject.Destroy(co);

			foreach(Transform trc in obj.transform)
				HierarchicalClearRigidBody(trc.gameObject);
		}

		/// <summary>
		/// This sets the world rotation. Parents are handled before their children, so every object
		/// in the hierarchy ends up world-aligned.
		/// </summary>
		public static void HierarchicalClearRotations(GameObject obj)
		{
			obj.transform.rotation = Quaternion.identity;

			foreach (Transform trc in obj.transform)
				HierarchicalClearRotations(trc.gameObject);
		}

		public static void HierarchicalEnableCollider(GameObject obj,bool bEnable)
		{
			var r = obj.GetComponent<Collider>();
			if(r != null)
				r.enabled = bEnable;

			foreach(Transform trc in obj.transform)
				HierarchicalEnableCollider(trc.gameObject,bEnable);
		}
		/// <summary>
		/// Enabling physics means making the Rigidbody non-kinematic; disabling makes it kinematic.
		/// Objects without a Rigidbody are skipped, but their children are still visited.
		/// </summary>
		public static void HierarchicalEnablePhysics(GameObject obj,bool bEnable)
		{
			var r = obj.GetComponent<Rigidbody>();
			if(r != null)
				r.isKinematic = !bEnable;

			foreach(Transform trc in obj.transform)
				HierarchicalEnablePhysics(trc.gameObject,bEnable);
		}

		public static void HierarchicalSetLayer(GameObject obj,int layerVal)
		{
			obj.layer = layerVal;
			foreach(Transform trc in obj.transform)
				HierarchicalSetLayer(trc.gameObject,layerVal);
		}

		/// <summary>
		/// The threshold is on the squared length, so vectors shorter than about 0.00316 count as
		/// zero.
		/// </summary>
		public static bool IsZero(this Vector3 vc)
		{
			return (vc.sqrMagnitude < 0.00001f);
		}

		/// <summary>
		/// Converts to escape.
		/// </summary>
		public static string LiteralsToEscape(string s)
		{
			s = s.Replace("\\t","\t");
			s = s.Replace("\\n","\n");
			s = s.Replace("\\r","\r");
			s = s.Replace("\\a","\a");
			s = s.Replace("\\b","\b");
			s = s.Replace("\\f","\f");
			s = s.Replace("\\v","\v");
			s = s.Replace("\\0","\0");
			return s;
		}

		/// <summary>
		/// Free garbage memory and try to reclaim as much as possible.
		/// </summary>
		public static void MemCleanup(bool bReport)
		{
			long iMem = 0;
			if(bReport)
				iMem = System.GC.GetTotalMemory(false);

			System.GC.Collect();
			long iMem2 = System.GC.GetTotalMemory(true);

			if(bReport)
				Debug.Log(string.Format(">> mem-used before/after clear: {0}/{1} mb",iMem >> 20,iMem2 >> 20));
		}

		/// <summary>
		/// Parabolic equation
		/// </summary>
		public static float ParabolicCurve(float fX,float fVo,float fA,float fG)
		{
			fA *= 0.01745329f;

			// x^2 ... y = tan(a) * x + (-g / (2.0f * v^2) * (tan(a))^2 * x^2 + (-g / (2.0f * v^2) * x^2

			var f1 = Mathf.Tan(fA) * fX;
			var f2 = ((-fG / (2.0f * fVo * fVo)) * Sq(Mathf.Tan(fA)) * Sq(fX));
			var f3 = (-fG / (2.0f * fVo * fVo)) * Sq(fX);

			return (f1 + f2 + f3);
		}

		/// <summary>
		/// The loop stops at the root, so the root's name is left out and the result ends with "/".
		/// Example: for B under Root/A/B the result is "A/B/"; for a root object it is an empty
		/// string.
		/// </summary>
		public static string PathName(GameObject gbj)
		{
			Transform trc = gbj.transform;
			string res = string.Empty;

			while((trc.parent != null) && (trc.parent != trc))
			{
				res = res.Insert(0,trc.gameObject.name + "/");
				trc = trc.parent;
			}
			return (res);
		}

		/// <summary>
		/// Converts RGB to HSL.
		/// </summary>
		public static void RGBtoHSL(float r,float g,float b,ref float h,ref float s,ref float v)
		{
			float varR=r, varG=g, varB=b;
			int iSel = 1;

			// Max. value of RGB
			if(varR < varG)
			{
				varR = g;
				varG = r;
				iSel = 2;
			}

			if(varR < b)
			{
				varR = b;
				iSel = 3;
			}

			// Min. value of RGB
			if(varG > b)
				varG = b;

			// Delta RGB value
			float fDelta = varR - varG;

			// Lightness
			float L = varR;

			if(Mathf.Abs(fDelta) < 0.00001f || varR < 0.000001f)
			{
				s = 0.0f;
				h = 0.0f;
			}
			else
			{
				s = fDelta / varR;

				switch(iSel)
				{
				case 1: // red?
					h = ((g - b) / fDelta);
					break;
				case 2: // green?
					h = (2.0f + ((b - r) / fDelta));
					break;
				default: // blue?
					h = 4.0f + ((r - g) / fDelta);
					break;
				}

				// A red maximum with b > g gives a negative sector value, which is wrapped into
				// 0..6.
				if(h < 0)
					h += 6.0f;
			}

			// normalize hue to 0..1
			h = h * 60f/360f;

			h = Mathf.Clamp(h,0.0f,359.999f);
			v = L;
		}

		/// <summary>
		/// Randomly returns 0..range - 1
		/// </summary>
		public static int Random(int range)
		{
			if(range <= 0)
				return (0);

			// The clamp covers Random.value reaching 1.0. Example: range 3 with value 1.0 gives 3,
			// which is clamped to 2.
			int idx = (int)(UnityEngine.Random.value * (float)range);

			return Mathf.Clamp(idx,0,range - 1);
		}

		/// <summary>
		/// distributes the weights to 0..population
		/// </summary>
		public static int RandomizeByWeights(int[] aWeights)
		{
			if(aWeights == null)
				return (-1);
			if(aWeights.Length == 0)
				return (-1);

			int iAll = 0;
			for(int i = 0;i < aWeights.Length;i++)
				iAll += aWeights[i];

			if(iAll == 0)
				return (-1);

			float fRnd = UnityEngine.Random.value;
			float fSum = 0;

			for(int i = 0;i < aWeights.Length;i++)
			{
				float w = (float)aWeights[i] / (float)iAll;
				if(fRnd < w + fSum)
					return (i);
				fSum += w;
			}

			// Reached only when float rounding leaves the running sum below the random value, for
			// example when the value is exactly 1.0.
			return (0);
		}

		/// <summary>
		/// Randomizes the list.
		/// </summary>
		public static T[] RandomizeList<T>(T[] list)
		{
			List<int> listRnd = new List<int>();
			for(int i = 0;i < list.Length;i++)
				listRnd.Add(i);

			List<T> rRes = new List<T>();

			for(int i = 0;i < list.Length;i++)
			{
				int idx = Random(listRnd.Count);
				rRes.Add(list[listRnd[idx]]);
				listRnd.RemoveAt(idx);
			}

			return (rRes.ToArray());
		}
		/// <summary>
		/// GetComponentsInChildren includes obj itself and, by default, only active objects.
		/// Destroy takes effect at the end of the frame, while DestroyImmediate removes the
		/// components at once.
		/// </summary>
		public static void RemoveComponents<T>(GameObject obj,bool bChilds,bool bImmediate) where T : Component
		{
			Component[] comps;
			if(bChilds)
				comps = obj.GetComponentsInChildren<T>();
			else
				comps = obj.GetComponents<T>();

			foreach(var c in comps)
			{
				if(bImmediate)
					GameObject.DestroyImmediate(c);
				else
					GameObject.Destroy(c);
			}
		}

		#region extension
		public static float Sq(float val)
		{
			return (val * val);
		}
		#endregion

		public static void Swap<T>(ref T a,ref T b)
		{
			var tmp  = b;
			            b    = a;
			a    = tmp;
		}

		/// <summary>
		/// Writes the rotated unit axes: vcX is the image of the X axis, and likewise for vcY and
		/// vcZ. Dividing by the squared norm (d) normalises a non-unit q. The identity quaternion
		/// gives (1,0,0), (0,1,0), (0,0,1).
		/// </summary>
		public static void ToMatrix3x3(Quaternion q,ref Vector3 vcX,ref Vector3 vcY,ref Vector3 vcZ)
		{
			float ww = q.w * q.w;
			float xx = q.x * q.x;
			float yy = q.y * q.y;
			float zz = q.z * q.z;

			float d = 1.0f/(xx + yy + zz + ww);
			
			vcX.x = (xx - yy - zz + ww) * d;
			vcY.y = (-xx + yy - zz + ww) * d;
			vcZ.z = (-xx - yy + zz + ww) * d;
			
			float xy = q.x * q.y;
			float zw = q.z * q.w;
			
			vcX.y = 2.0f * (xy + zw) * d;
			vcY.x = 2.0f * (xy - zw) * d;
			
			xy = q.x * q.z;
			zw = q.y * q.w;
			
			vcX.z = 2.0f * (xy - zw) * d;
			vcZ.x = 2.0f * (xy + zw) * d;
			
			xy = q.y * q.z;
			zw = q.x * q.w;
			
			vcY.z = 2.0f * (xy + zw) * d;
			vcZ.y = 2.0f * (xy - zw) * d;
		}

		public static string Vec3ToStr(this Vector3 vc)
		{
			// Uses four decimals, with the decimal separator of the current culture.
			return (string.Format("{0:0.0000} / {1:0.0000} / {2:0.0000}",vc.x,vc.y,vc.z));
		}
	}
	// ------------------------------------------------------------

}
