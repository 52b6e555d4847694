/*
 * Converts a remote TagDigital into the local tag entity, copying only the fields that carry a
 * value so the rest keep the entity's defaults.
 */
using _5netEntitiesAPI5net;
using Api5Net.ApiCalls.DigitalFactory.Models;


namespace WcfDataLayer.Extensions
{
    public static class TagExtensions
    {
        /// <summary>
        /// String ids are parsed with int.Parse, so a non-numeric article, brand, color, size or
        /// order id throws FormatException, while null or empty ones are skipped.
        /// </summary>
        public static tag Get5netTag(this TagDigital tagDigi)
        {
            tag res = new tag();
            if (string.IsNullOrEmpty(tagDigi.comment) == false)
                res.comment = tagDigi.comment;
            if (string.IsNullOrEmpty(tagDigi.article_id) == false)
                res.idarticle = int.Parse(tagDigi.article_id);
            if (string.IsNullOrEmpty(tagDigi.brand_id) == false)
                res.idbrand = int.Parse(tagDigi.brand_id);
            if (string.IsNullOrEmpty(tagDigi.color_id) == false)
                res.idcolor = int.Parse(tagDigi.color_id);
            if (string.IsNullOrEmpty(tagDigi.size_id) == false)
                res.idsize = int.Parse(tagDigi.size_id);
            if (string.IsNullOrEmpty(tagDigi.order_id) == false)
                res.orderid = int.Parse(tagDigi.order_id);
            if (string.IsNullOrEmpty(tagDigi.id) == false)
                res.id = tagDigi.id;
            if (string.IsNullOrEmpty(tagDigi.code) == false)
                res.code = tagDigi.code;
            // Employee and company are copied field by field into new EmployeeTag and CompanyTag
            // objects.
            if (tagDigi.employee != null)
                res.employee = new EmployeeTag { id = tagDigi.employee.id, firstName = tagDigi.employee.firstName, lastName = tagDigi.employee.lastName };
            if (tagDigi.company != null)
                res.company = new CompanyTag { id = tagDigi.company.id, name = tagDigi.company.name };
            return res;

        }

    }
}
