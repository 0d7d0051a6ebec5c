<html>
<head>
<title>fenvozo administration - Import into realm %realm%</title>
<link rel="stylesheet" href="/docs/admin.css">
</head>
<body>
<h1>Import into realm %realm%</h1>
<form method="post" action="/admin" enctype="multipart/form-data">
<input type="hidden" name="form" value="realm_import">
<div class="error">%error_message%</div>
<input type="hidden" name="realm" value="%realm%">
<table class="fields">
<tr><td>Table</td><td><select name="table">
<option value="users" %users_selected%>Users</option>
<option value="computers" %computers_selected%>Computers</option>
<option value="groups" %groups_selected%>Groups</option>
<option value="rights" %rights_selected%>Access rights</option>
<option value="acls" %acls_selected%>Access control lists</option>
<option value="resources" %resources_selected%>Resources</option>
</select></td></tr>
<tr><td>File format</td><td><label><input type="radio" name="file_format" value="comma_delimited" %file_format_comma_delimited%> comma delimited</label> <label><input type="radio" name="file_format" value="fixed_length" %file_format_fixed_length%> fixed length</label></td></tr>
<tr><td>File</td><td><input type="file" name="file_name"></td></tr>
<tr><td>Headers</td><td><input type="checkbox" name="headers" value="y" %headers%></td></tr>
<tr><td>Overwrite</td><td><input type="checkbox" name="overwrite" value="y" %overwrite%></td></tr>
</table>
<p>
<input type="submit" name="action" value="OK">
<input type="submit" name="action" value="Cancel">
<input type="submit" name="action" value="Help">
</p>
</form>
</body>
</html>
