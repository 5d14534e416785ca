/*
 * A mesh effect that recolours a UI graphic's vertices along a Unity Gradient, across its width or
 * its height. ModifyMesh finds the bounding box of the vertex stream and can replace the mesh with
 * a plain rectangle split at mid-height. It then maps each vertex's x or y to a gradient time.
 * BlendColor combines the sampled colour with the vertex's own colour according to BlendMode.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace UIEffect
{
	public class Gradient : BaseMeshEffect
	{
		[SerializeField] private GradientType _gradientType;

		/// <summary>
		/// Offset is subtracted from the gradient time, so a positive value shifts the gradient's
		/// colours toward the right or top edge by that fraction of the size.
		/// </summary>
		[SerializeField] [Range(-1, 1)] private float _offset;


		/// <summary>
		/// When set, the mesh is rebuilt with a row of vertices at mid-height, so a vertical
		/// gradient also shows its middle colour instead of only the two end colours blended across
		/// the whole height.
		/// </summary>
		[SerializeField] private bool hasthreecolor;




		[SerializeField] private Blend _blendMode = Blend.Multiply;

		[SerializeField] private UnityEngine.Gradient _effectGradient = new UnityEngine.Gradient()
		{
			colorKeys = new GradientColorKey[]{new GradientColorKey(Color.black, 0f), new GradientColorKey(Color.white, 1f)},
		};

		


		public Blend BlendMode
		{
			get { return _blendMode; }
			set { _blendMode = value; }
		}

		public UnityEngine.Gradient EffectGradient
		{
			get { return _effectGradient; }
			set { _effectGradient = value; }
		}

		public GradientType GradientType
		{
			get { return _gradientType; }
			set { _gradientType = value; }
		}

		public float Offset
		{
			get { return _offset; }
			set { _offset = value; }
		}


		public override void ModifyMesh(VertexHelper helper)
		{
			if (!IsActive() || helper.currentVertCount == 0)
			{
				return;
			}
            List<UIVertex> vertices = new List<UIVertex>();
			helper.GetUIVertexStream(vertices);

			var count = vertices.Count;

			float left;
			left = vertices[0].position.x;


			float right ;
			right=vertices[0].position.x;
            float tmpx = 0;

			
			// Scans the triangle stream for the smallest and largest x; else-if is enough because
			// both bounds start at vertex 0's x.
			for (int i = count - 1; i >= 1; i--)
			{
				
				tmpx = vertices[i].position.x;
				if (tmpx > right)
				{
					right = tmpx;
				}
				else if (tmpx<left)
				{
					left=tmpx;
				}

               
			}

		    float diff = Mathf.Abs(right - left);

		    float bottom;
		    bottom = vertices[0].position.y;
		    float top;
		    top = vertices[0].position.y;
		    float y = 0;

		    for (int i = count - 1; i >= 1; i--)
		    {
		        y = vertices[i].position.y;
		        if (y > top)
		        {
		            top = y;
		        }
		        else if (y < bottom)
		        {
		            bottom = y;
		        }
		    }

		    float height = top - bottom;




		    if (hasthreecolor)
		    {
		        // The original geometry, colours and UVs are dropped; the new vertices are white,
		        // with UVs running from 0 to 1 over the box.
		        helper.Clear();
                helper.AddVert(new Vector3(left, bottom, 0), Color.white, new Vector2(0, 0));
                helper.AddVert(new Vector3(left, top, 0), Color.white, new Vector2(0, 1));
                helper.AddVert(new Vector3(left, bottom + height / 2, 0), Color.white, new Vector2(0, 0.5f));
                helper.AddVert(new Vector3(right, bottom + height / 2, 0), Color.white, new Vector2(1, 0.5f));
                helper.AddVert(new Vector3(right, bottom, 0), Color.white, new Vector2(1, 0));
                helper.AddVert(new Vector3(right, top, 0), Color.white, new Vector2(1, 1));

                helper.AddVert(new Vector3(right-diff/2, bottom + height / 2, 0), Color.white,
                    new Vector2(0.5f, 0.5f));

                // Two triangles fill the lower half, from the bottom edge to the mid row, and the
                // next two fill the upper half.
                helper.AddTriangle(0,2,3);
                helper.AddTriangle(0,3,4);

                helper.AddTriangle(1, 5, 2);
                helper.AddTriangle(5, 3, 2);

			    helper.GetUIVertexStream(vertices);
            }
			

		    // Any GradientType other than Horizontal and Vertical leaves the vertex colours
		    // unchanged.
		    switch (GradientType)
			{
				case GradientType.Horizontal:

                    var vert = new UIVertex();
                    Debug.Log("顶点数为：" +helper.currentVertCount);
					for (int i = 0; i < helper.currentVertCount; i++)
					{
						helper.PopulateUIVertex(ref vert, i);
						// Gradient time is x as a fraction of the width, minus Offset: with left
						// -100, right 100, x 0 and Offset 0.2, the time is 0.5 - 0.2 = 0.3.
						vert.color = BlendColor(vert.color, EffectGradient.Evaluate((vert.position.x - left) * 1 / diff - Offset));
						helper.SetUIVertex(vert, i);
					}

                   
					break;

				case GradientType.Vertical:
                    var vert2 = new UIVertex();
					for (int i = 0; i < helper.currentVertCount; i++)
					{
						helper.PopulateUIVertex(ref vert2, i);
						// Same mapping on y: the bottom edge samples time -Offset and the top edge
						// samples 1 - Offset.
						vert2.color = BlendColor(vert2.color, EffectGradient.Evaluate((vert2.position.y - bottom) * 1 / height - Offset));

						helper.SetUIVertex(vert2, i);
					}


					break;
			}






		}



		private Color BlendColor(Color colorA, Color colorB)
		{
			switch (BlendMode)
			{
				// Add and Multiply work component-wise, alpha included; Multiply with the white
				// vertices of the rebuilt mesh yields the gradient colour itself.
				case Blend.Add:
					return colorA + colorB;
				case Blend.Multiply:
					return colorA * colorB;
			}

			// Any other BlendMode returns the gradient colour, replacing the vertex colour
			// entirely.
			return colorB;
		}

	}
}
