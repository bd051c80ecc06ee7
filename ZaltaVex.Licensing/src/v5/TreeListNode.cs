/*
 * Models one tree-list row with text, an optional bitmap, an expansion flag and child nodes. When
 * the Nodes collection raises Changed with a node element, the handler links that node to this
 * parent and its tree list. Otherwise the TreeList getter walks up the parents and caches the
 * first tree list it finds. MeasureItem and PaintItem place the image left of wrapped text in the
 * tree list's font, and both return an empty size while the node has no tree list.
 */
using System.Drawing;

namespace ZaltaVex.Licensing.v5
{
	internal sealed class TreeListNode
	{
		private string _text;
		private TreeListNodeCollection _nodes;
		private bool _isExpanded;
		internal TreeList _treeList;
		internal TreeListNode _parentNode;
		private Bitmap _image;
		
		internal Rectangle _virtualBounds = Rectangle.Empty;
						
		public TreeListNode()
		{
			_nodes = new TreeListNodeCollection();
			_nodes.Changed += new CollectionEventHandler(_nodes_Changed);
		}
		
		public TreeListNode(string text) : this()
		{
			_text = text;
		}

		private void _nodes_Changed(object sender, CollectionEventArgs e)
		{
			TreeListNode n = e.Element as TreeListNode;
			if (n != null)
			{
				n._parentNode = this;
				// This copies TreeList as it is now, so a child added before this node is attached
				// gets null and later resolves it lazily through its parent.
				n._treeList = this.TreeList;
			}
		}
		
		public string Text
		{
			get{ return _text; }
			set{ _text = value; }
		}
		
		public TreeListNodeCollection Nodes
		{
			get{ return _nodes; }
		}
		
		public bool IsExpanded
		{
			get{ return _isExpanded; }
			set{ _isExpanded = value; }
		}
			
		public TreeList TreeList
		{
			get
			{
				if (_treeList == null && _parentNode != null)
				{
					_treeList = _parentNode.TreeList;
				}
				return _treeList; 
			}
		}
		
		public TreeListNode ParentNode
		{
			get{ return _parentNode; }
		}
		
		public Bitmap Image
		{
			get{ return _image; }
			set{ _image = value; }
		}
		
		public SizeF MeasureItem(Graphics g, float maxWidth)
		{
			if (this.TreeList == null) return SizeF.Empty;

			// Reserves the image width plus a 2-pixel gap, so a 200-wide row with a 16-pixel image
			// leaves 182 for text.
			if (_image != null) maxWidth-= _image.Width+2;
			using (StringFormat sf = new StringFormat(StringFormat.GenericTypographic))
			{
				sf.FormatFlags &= ~StringFormatFlags.NoClip;
			
				SizeF size = g.MeasureString((_text == null ? "" : _text), this.TreeList.Font, new SizeF(maxWidth, float.MaxValue), sf);
			
				// Keeps the row at least as tall as the bitmap so the image is not cut off.
				if (_image != null && size.Height < _image.Height) size.Height = _image.Height;			
			
				return size;
			}
		}
		
		public SizeF PaintItem(Graphics g, RectangleF bounds)
		{
			if (this.TreeList == null) return SizeF.Empty;
			
			string text = _text; if (text == null) text = "";

			SizeF size = MeasureItem(g, bounds.Width);
			int right = 0;

			if (_image != null)
			{
				g.DrawImage(_image, bounds.X+right, bounds.Y-1);
				
				right+= _image.Width+2;
			}
			
			using (StringFormat sf = new StringFormat(StringFormat.GenericTypographic))
			{
				sf.FormatFlags &= ~StringFormatFlags.NoClip;
		
				// Text starts after the image and uses the measured width with an unbounded
				// height, so wrapping matches MeasureItem.
				g.DrawString(text, this.TreeList.Font, SystemBrushes.WindowText, new RectangleF(bounds.X+right, bounds.Y, size.Width, int.MaxValue), sf);
			
				return size;
			}
		}
	}
}
