/*
 * Edits graphic elements on a map document's page layout: finding them by name, setting their
 * text, font size and fill colour, and deleting them. Each edit has a single-element form and a
 * list form that loops over it, so the list from FindElementsByName can be passed straight on. The
 * text, size and fill edits skip elements of the wrong kind instead of failing.
 */
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using stdole;
using System.Collections.Generic;

namespace IxriNex
{
    public class Element
    {
        /// <summary>
        /// 查找相同名称的对象
        /// </summary>
        /// <param name="mapDocument"></param>
        /// <param name="elementName"></param>
        /// <returns></returns>
        public static List<IElement> FindElementsByName(IMapDocument mapDocument, string elementName)
        {
            List<IElement> result = new List<IElement>();
            // Only the page layout's graphics container is walked. Reset moves the cursor to the
            // start, and Next returns null at the end. Every element with an equal name is
            // collected, so duplicate names all come back, and no match gives an empty list.
            IGraphicsContainer graphicsContainer = mapDocument.PageLayout as IGraphicsContainer;
            graphicsContainer.Reset();
            IElement element = graphicsContainer.Next();
            while (element != null)
            {
                if ((element as IElementProperties).Name == elementName)
                {
                    result.Add(element);
                }
                element = graphicsContainer.Next();
            }
            return result;
        }

        public static void SetElementText(List<IElement> elements, string text)
        {
            foreach (var item in elements)
            {
                SetElementText(item,text);
            }
        }

        public static void SetElementText(IElement element, string text)
        {
            ITextElement textElement =element as ITextElement;
            // Elements that are not text elements are left unchanged.
            if(textElement != null)
            {
                textElement.Text=text;
            }
        }
      
        public static void RemoveElement(IMapDocument mapDocument, IElement element)
        {
            // DeleteElement removes the element from the page layout's graphics container; the
            // list overload deletes each element in turn.
            IGraphicsContainer graphics =mapDocument.PageLayout as IGraphicsContainer;
            graphics.DeleteElement(element);
        }
        public static void RemoveElement(IMapDocument mapDocument, List<IElement> elements)
        {
            IGraphicsContainer graphics = mapDocument.PageLayout as IGraphicsContainer;
            foreach (var item in elements)
            {
                graphics.DeleteElement(item);
            }
        }
       


        /// <summary>
        /// 填充色，同时会将原图形的轮廓设置给新的图形
        /// </summary>
        /// <param name="element"></param>
        /// <param name="color"></param>
        public static void SetFillShapeElementColor(IElement element, IRgbColor color)
        {
            if (element == null || color == null)
            {
                return;
            }
            IFillShapeElement fillShapeElement = element as IFillShapeElement;
            if (fillShapeElement == null)
            {
                return;
            }
            // A new simple fill symbol replaces the old one, and only the outline is carried over
            // from it.
            IFillSymbol fillSymbol = new SimpleFillSymbolClass();
            fillSymbol.Color = color;
            fillSymbol.Outline = fillShapeElement.Symbol.Outline;
            fillShapeElement.Symbol = fillSymbol;
        }
        public static void SetFillShapeElementColor(List<IElement> elements, IRgbColor color)
        {
            // An empty list or a null colour does nothing.
            if (elements.Count == 0 || color == null)
            {
                return;
            }
            foreach (var item in elements)
            {
                SetFillShapeElementColor(item, color);
            }
        }
        /// <summary>
        /// 设置文本大小
        /// </summary>
        /// <param name="element"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public static void SetElementSize(IElement element, decimal size)
        {
            ITextElement textElement = element as ITextElement;
            if (textElement != null)
            {
                // The size is set on the font, the font is assigned to the symbol, and the symbol
                // is assigned back to the element, so the new size is applied through the
                // element's Symbol setter.
                IFontDisp font = textElement.Symbol.Font;
                font.Size = size;
                ITextSymbol textSymbol = textElement.Symbol;
                textSymbol.Font = font;
                textElement.Symbol = textSymbol;
            }

           
        }
        public static void SetElementSize( List<IElement> elements, decimal size)
        {
            foreach (var item in elements)
            {
                SetElementSize(item, size);
            }
        }
    }
}
