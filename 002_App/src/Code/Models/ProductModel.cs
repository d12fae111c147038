/*
 * A product with an id, a name, a content file and a list of dimensions that starts empty rather
 * than null.
 */
using System;
using System.Collections.Generic;

namespace App.Code.Models
{
    public class ProductModel
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string ContentFile { get; set; }

        public List<DimensionsModel> Dimensions { get; set; } = new List<DimensionsModel>();
    }
}
