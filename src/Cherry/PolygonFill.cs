/*
 * Helpers for scan-line polygon filling. InitScanLineNewEdgeTable buckets each non-horizontal
 * polygon edge by its lower integer Y, and the active edge list of EDGE values is advanced,
 * re-sorted by xi and pruned row by row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Bamboo;
namespace Cherry
{
	public struct EDGE{
		public double 	xi;     //当前扫描线与该边的交点的x坐标
		public double 	dx;  //当前扫描线与下一条扫描线的交点的x坐标之差
		public int 	ymax;  //该边的最高端点的y坐标

		//构造函数
		public EDGE(double v1, double v2, int v3){
			xi = v1;
			dx = v2;
			ymax = v3;
		}
		/// <summary>
		/// Returns a copy advanced by one scan line, and callers must store it back because EDGE is
		/// a struct.
		/// </summary>
		public EDGE UpdateAetEdgeInfo(){
			return new EDGE(xi + dx, dx, ymax);
		}
	}//EDGE

	//多边形区域填充算法
	public static class PolygonFill{
		
		//xi从小到大排序
		public static int EdgeXiComparator(EDGE e1, EDGE e2){
			if (e1.xi < e2.xi)
				return -1;
			else if (e1.xi > e2.xi)
				return 1;
			else
				return 0;
		}

		//更新AET信息并排序
		public static void UpdateAndResortAet(List<EDGE> aet){
			for(int i = 0; i < aet.Count; ++i){
				aet[i] = aet[i].UpdateAetEdgeInfo();
				}
			// Edges are re-sorted because advancing by different dx values can change their
			// left-to-right order.
			ZAN.OrderBy(aet, EdgeXiComparator);
		}
		
		//从AET中删除所有非活性边
		public static void RemoveNonActiveEdgeFromAet(List<EDGE> aet, int y){
			aet.RemoveAll(delegate(EDGE e){
				// An edge leaves the list on the row equal to its ymax.
				return e.ymax == y;
			});
		}
		
		//初始化扫描线边表
		 public static void InitScanLineNewEdgeTable(List<List<EDGE>> slNet, List<Point2D> py, int ymin, int ymax){
           EDGE  edge;
           for(int i = 0; i < py.Count; ++i) {
               Point2D point1 = py[i],point2 = py[(i+1)%py.Count],
                         point3 = py[(i-1+py.Count)%py.Count],point4 = py[(i+2)%py.Count];
                // Horizontal edges are skipped, and dx is the change in x per unit of y.
                if(point2.Y != point1.Y) {
                    edge.dx = (point2.X - point1.X)/(point2.Y - point1.Y);
                    if(point2.Y > point1.Y){
                        edge.xi = point1.X;
                        // When the following edge keeps rising, ymax is cut by 1 so the shared
                        // vertex is counted by only one edge. For example, (0,0) to (4,2) gives dx
                        // 2 and xi 0 in bucket 0, with ymax 1 if the next vertex has Y ≥ 2.
                        if (point4.Y >= point2.Y)
                            edge.ymax = (int)point2.Y - 1;
                        else
                            edge.ymax = (int)point2.Y;
                        // slNet needs one bucket per integer Y from ymin, and the casts truncate Y
                        // values.
                        slNet[(int)point1.Y - ymin].Insert(0, edge);
                    }else {
                        edge.xi = point2.X;
                        if (point3.Y >= point1.Y)
                            edge.ymax = (int)point1.Y - 1;
                        else
                            edge.ymax = (int)point1.Y;
                        slNet[(int)point2.Y - ymin].Insert(0, edge);
                    }
                }
            }//for
		
		}//InitScanLineNewEdgeTable
	}//class PolygonFill
}//namespace
